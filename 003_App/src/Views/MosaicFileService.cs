using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The image files of a mosaic export: their size for a region, a blank base image, and the
    /// world file that places an image on the map.
    /// </summary>
    public static class MosaicFileService
    {
        /// <summary>
        /// Pixels for the region at the given pixels per metre, in whole pixels and at least one.
        /// </summary>
        public static Size GetImageSize(GeographicExtent region, double pixelsPerMetre = 8)
        {
            return new Size(Math.Max(1, Math.Floor(region.WidthInMetres() * pixelsPerMetre)), Math.Max(1, Math.Floor(region.HeightInMetres() * pixelsPerMetre)));
        }

        public static void CreateBaseImage(string path, Size size, Color colour)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(new SolidColorBrush(colour), null, new Rect(size));
            }
            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            Save(path, bitmap, false);
        }

        /// <summary>
        /// Six lines: pixel width, two rotations, negative pixel height, and the centre of the top
        /// left pixel, in degrees.
        /// </summary>
        public static void WriteRegionFile(string path, GeographicExtent region, double pixelsPerMetre = 8)
        {
            var size = GetImageSize(region, pixelsPerMetre);
            double x = region.Width / size.Width;
            double y = region.Height / size.Height;
            var lines = new[] { x, 0, 0, -y, region.MinLongitude + x / 2, region.MaxLatitude - y / 2 };
            File.WriteAllLines(path, Array.ConvertAll(lines, v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A .tif name is written as LZW-compressed TIFF when compress is set; anything else as PNG.
        /// </summary>
        public static void Save(string path, BitmapSource image, bool compress)
        {
            BitmapEncoder encoder = Path.GetExtension(path).Equals(".tif", StringComparison.OrdinalIgnoreCase)
                ? new TiffBitmapEncoder { Compression = compress ? TiffCompressOption.Lzw : TiffCompressOption.None }
                : (BitmapEncoder)new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var file = File.Create(path))
            {
                encoder.Save(file);
            }
        }
    }
}

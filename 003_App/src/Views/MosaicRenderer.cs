using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Draws a region of the mosaic into one image file.
    /// </summary>
    public sealed class MosaicRenderer
    {
        private readonly RenderContext _context;

        public MosaicRenderer(RenderContext context)
        {
            _context = context;
        }

        /// <summary>
        /// A region with nothing drawn in it gives a transparent image of the same size. Grayscale
        /// output is one byte a pixel, for the chart compiler's grid.
        /// </summary>
        public void RenderToFile(string file, GeographicExtent region, double pixelsPerMetre, bool handleDateRange, bool useViewSettings, bool grayscale)
        {
            var size = MosaicFileService.GetImageSize(region, pixelsPerMetre);
            BitmapSource image = _context.Renderer.RenderBitmap(size, region);
            if (image == null)
            {
                MosaicFileService.CreateBaseImage(file, size, Colors.Transparent);
                return;
            }
            if (grayscale)
            {
                image = new FormatConvertedBitmap(image, PixelFormats.Gray8, null, 0);
            }
            MosaicFileService.Save(file, image, _context.Compress);
        }
    }
}

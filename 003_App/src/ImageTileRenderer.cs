using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Writes a rendered chart as image files. The chart is rendered in blocks of at most
/// tileSize layout units a side, so no single render grows too large; scale is the renderer's
/// resolution multiple, by which every layout size becomes a pixel size.
/// </summary>
public static class ImageTileRenderer
{
    /// <summary>
    /// Writes one image of the whole extent; a .jpg name is written as JPEG, anything else as
    /// PNG. The progress action, when given, receives the percentage of blocks rendered.
    /// </summary>
    public static void SaveChartToFile(string path, GeographicExtent extent, Size size, Func<Size, GeographicExtent, BitmapSource> render, int tileSize, Action<int> progress, int scale)
    {
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            ForEachBlock(extent, size, tileSize, (column, row, block, blockExtent, percent) =>
            {
                BitmapSource image = render(block.Size, blockExtent);
                context.DrawImage(image, new Rect(block.X * scale, block.Y * scale, image.PixelWidth, image.PixelHeight));
                progress?.Invoke(percent);
            });
        }
        var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        Save(path, bitmap);
    }

    /// <summary>
    /// Writes each block as its own image, named by its row and column, into a folder named
    /// after the path without its extension.
    /// </summary>
    public static void SaveChartToDirectory(string path, GeographicExtent extent, Size size, int tileSize, Func<Size, GeographicExtent, BitmapSource> render, int scale)
    {
        string folder = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
        string extension = Path.GetExtension(path);
        Directory.CreateDirectory(folder);
        ForEachBlock(extent, size, tileSize, (column, row, block, blockExtent, percent) =>
            Save(Path.Combine(folder, row + "_" + column + extension), render(block.Size, blockExtent)));
    }

    /// <summary>
    /// Splits the layout into blocks from the top left, the last row and column clipped at the
    /// edge, and gives each its share of the extent, latitude counting down from the top.
    /// </summary>
    private static void ForEachBlock(GeographicExtent extent, Size size, int tileSize, Action<int, int, Rect, GeographicExtent, int> action)
    {
        int columns = (int)Math.Ceiling(size.Width / tileSize);
        int rows = (int)Math.Ceiling(size.Height / tileSize);
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                var block = new Rect(column * tileSize, row * tileSize, Math.Min(tileSize, size.Width - column * tileSize), Math.Min(tileSize, size.Height - row * tileSize));
                var blockExtent = new GeographicExtent
                {
                    MinLongitude = extent.MinLongitude + extent.Width * block.Left / size.Width,
                    MaxLongitude = extent.MinLongitude + extent.Width * block.Right / size.Width,
                    MaxLatitude = extent.MaxLatitude - extent.Height * block.Top / size.Height,
                    MinLatitude = extent.MaxLatitude - extent.Height * block.Bottom / size.Height
                };
                action(column, row, block, blockExtent, 100 * (row * columns + column + 1) / (rows * columns));
            }
        }
    }

    private static void Save(string path, BitmapSource image)
    {
        BitmapEncoder encoder = Path.GetExtension(path).Equals(".jpg", StringComparison.OrdinalIgnoreCase)
            ? new JpegBitmapEncoder()
            : (BitmapEncoder)new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var file = File.Create(path))
        {
            encoder.Save(file);
        }
    }
}

using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using SharpKml.Engine;

/// <summary>
/// One ground overlay of a KML or KMZ file: the image its icon names and the extent it covers. The
/// image is read from the KMZ archive, or, for a plain KML file, from the path relative to the
/// file's folder; it is read once, on first use.
/// </summary>
public sealed class GroundOverlayItem
{
    private readonly string sourceFile;
    private readonly GeographicExtent extent;
    private readonly Uri href;
    private readonly KmzFile kmz;
    private BitmapImage image;

    public GroundOverlayItem(string sourceFile, string name, GeographicExtent extent, Uri href, KmzFile kmz)
    {
        this.sourceFile = sourceFile;
        this.extent = extent;
        this.href = href;
        this.kmz = kmz;
    }

    public GeographicExtent Extent()
    {
        return extent;
    }

    public GeographicExtent GetActualPortionInView()
    {
        return extent;
    }

    public Size GetImageDimension()
    {
        BitmapImage bitmap = GetMapImage();
        return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
    }

    public BitmapImage GetMapImage()
    {
        if (image == null)
        {
            string path = href.OriginalString;
            byte[] data = kmz != null ? kmz.ReadFile(path)
                : File.ReadAllBytes(href.IsAbsoluteUri ? href.LocalPath : Path.Combine(Path.GetDirectoryName(sourceFile), path));
            image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            image.Freeze();
        }
        return image;
    }
}

/*
 * Draws a geographic extent as a shaded rectangle with a dashed outline and lays a faint watermark
 * image over it. The brushes and the pen are built once in the static constructor and frozen, so
 * every layer instance shares them.
 */
using LorroZo.Core.Geo.Geometry;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Views;

public sealed class ExtentOverlayLayer : GeographicExtentHolder
{
    private static Brush extentFill;
    private static ImageBrush watermark;
    private static Pen extentPen;
    static ExtentOverlayLayer()
    {
        extentFill = new SolidColorBrush(Colors.DarkGray);
        extentFill.Opacity = 0.2;
        extentFill.Freeze();
        SolidColorBrush a = new SolidColorBrush(Colors.Black);
        a.Opacity = 0.5;
        a.Freeze();
        extentPen = new Pen(a, 1);
        extentPen.DashStyle = DashStyles.Dash;
        extentPen.Freeze();
        watermark = new ImageBrush(new BitmapImage(new Uri(StringTable.Lookup(303895187))));
        watermark.Opacity = 0.1;
        watermark.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(watermark, CachingHint.Cache);
        watermark.Freeze();
    }
    public ExtentOverlayLayer(GeographicExtent extent)
    {
        SetExtent(extent);
    }
    /// <summary>
    /// Maps the extent's north-west corner (min longitude, max latitude) and its south-east corner
    /// to the screen. If either corner maps to no point, nothing is drawn. A Rect built from two
    /// points covers them whichever way round they come, so the fill and the watermark share the
    /// same box.
    /// </summary>
    public override void Render(App.Commands.PanelControl context)
    {
        System.Windows.Point? start = context.GeoToScreen(GetExtent().MinLongitude, GetExtent().MaxLatitude);
        System.Windows.Point? end = context.GeoToScreen(GetExtent().MaxLongitude, GetExtent().MinLatitude);

        if (start.HasValue && end.HasValue)
        {
            DrawingContext dc = RenderOpen();
            Rect r = new Rect(start.Value, end.Value);
            dc.DrawRectangle(extentFill, extentPen, r);
            dc.DrawRectangle(watermark, null, r);
            dc.Close();
        }
    }
}

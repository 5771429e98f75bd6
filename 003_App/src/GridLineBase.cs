using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A labelled grid line of a map or an exported image. The extent is mapped linearly onto the
/// drawing size, north up.
/// </summary>
public abstract class GridLineBase : IVisualComponent, IOverlayElement
{
    private readonly Pen pen;
    private readonly Brush labelBrush;
    private readonly double fontSize;

    /// <summary>
    /// The last two flags are taken as the callers give them (all pass false); nothing reads them.
    /// </summary>
    protected GridLineBase(double thickness, Color colour, double fontSize, double opacity, bool flag1, bool flag2)
    {
        labelBrush = new SolidColorBrush(colour) { Opacity = opacity };
        labelBrush.Freeze();
        pen = new Pen(labelBrush, thickness);
        pen.Freeze();
        this.fontSize = fontSize;
    }

    protected abstract void GetLine(GeographicExtent extent, Size size, out Point start, out Point end);

    protected abstract string Label { get; }

    public void DrawVisual(DrawingContext context, GeographicExtent extent, Size size)
    {
        Point start, end;
        GetLine(extent, size, out start, out end);
        context.DrawLine(pen, start, end);
        var text = new FormattedText(Label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface("Arial"), fontSize, labelBrush);
        context.DrawText(text, new Point(start.X + 2d, start.Y + 2d));
    }

    public override void Render(App.Commands.PanelControl context)
    {
        using (DrawingContext dc = RenderOpen())
        {
            DrawVisual(dc, context.CurrentExtent(), context.RenderSize);
        }
    }

    protected static double ToX(GeographicExtent extent, Size size, double longitude)
    {
        return (longitude - extent.MinLongitude) / extent.Width * size.Width;
    }

    protected static double ToY(GeographicExtent extent, Size size, double latitude)
    {
        return (extent.MaxLatitude - latitude) / extent.Height * size.Height;
    }
}

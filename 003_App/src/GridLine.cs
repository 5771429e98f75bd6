using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A line of a latitude/longitude grid over a rendered image, with its coordinate as a label.
/// </summary>
public abstract class GridLine : IOverlayElement
{
    private readonly Pen _pen;
    private readonly Brush _labelBrush;
    private readonly int _fontSize;
    private readonly bool _hideLabel;

    protected GridLine(int lineWidth, Color colour, int fontSize, double opacity, bool dashed, bool hideLabel)
    {
        _fontSize = fontSize;
        _hideLabel = hideLabel;
        _labelBrush = new SolidColorBrush(colour);
        _pen = new Pen(new SolidColorBrush(colour) { Opacity = opacity }, lineWidth) { DashStyle = dashed ? DashStyles.Dash : DashStyles.Solid };
    }

    public abstract void Render(DrawingContext context, GeographicExtent extent, Size size);

    protected void Draw(DrawingContext context, Point from, Point to, CoordinateFormatter.CoordinateAxis axis, double value, Point label)
    {
        context.DrawLine(_pen, from, to);
        if (!_hideLabel)
        {
            context.DrawText(new FormattedText(CoordinateFormatter.FormatCoordinate(axis, value), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Arial"), _fontSize, _labelBrush), label);
        }
    }
}

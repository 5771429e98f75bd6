using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A line of latitude, labelled where it meets the label longitude.
/// </summary>
public sealed class LatitudeGridLine : GridLine
{
    private readonly double _labelLongitude;
    private readonly double _latitude;

    public LatitudeGridLine(double labelLongitude, double latitude, int lineWidth, Color colour, int fontSize, double opacity, bool dashed, bool hideLabel)
        : base(lineWidth, colour, fontSize, opacity, dashed, hideLabel)
    {
        _labelLongitude = labelLongitude;
        _latitude = latitude;
    }

    public override void Render(DrawingContext context, GeographicExtent extent, Size size)
    {
        double y = (extent.MaxLatitude - _latitude) / extent.Height * size.Height;
        double x = (_labelLongitude - extent.MinLongitude) / extent.Width * size.Width;
        Draw(context, new Point(0, y), new Point(size.Width, y), CoordinateFormatter.CoordinateAxis.Latitude, _latitude, new Point(x + 2, y + 2));
    }
}

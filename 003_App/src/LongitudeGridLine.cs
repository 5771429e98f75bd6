using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A line of longitude, labelled where it meets the label latitude.
/// </summary>
public sealed class LongitudeGridLine : GridLine
{
    private readonly double _longitude;
    private readonly double _labelLatitude;

    public LongitudeGridLine(double longitude, double labelLatitude, int lineWidth, Color colour, int fontSize, double opacity, bool dashed, bool hideLabel)
        : base(lineWidth, colour, fontSize, opacity, dashed, hideLabel)
    {
        _longitude = longitude;
        _labelLatitude = labelLatitude;
    }

    public override void Render(DrawingContext context, GeographicExtent extent, Size size)
    {
        double x = (_longitude - extent.MinLongitude) / extent.Width * size.Width;
        double y = (extent.MaxLatitude - _labelLatitude) / extent.Height * size.Height;
        Draw(context, new Point(x, 0), new Point(x, size.Height), CoordinateFormatter.CoordinateAxis.Longitude, _longitude, new Point(x + 2, y));
    }
}

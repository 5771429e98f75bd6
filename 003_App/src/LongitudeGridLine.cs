using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A line of one longitude from the label's latitude down across the extent, labelled at its top.
/// </summary>
public sealed class LongitudeGridLine : GridLineBase
{
    private readonly double longitude;
    private readonly double labelLatitude;

    public LongitudeGridLine(double longitude, double labelLatitude, double thickness, Color colour, double fontSize,
        double opacity, bool flag1, bool flag2) : base(thickness, colour, fontSize, opacity, flag1, flag2)
    {
        this.longitude = longitude;
        this.labelLatitude = labelLatitude;
    }

    protected override string Label => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, longitude);

    protected override void GetLine(GeographicExtent extent, Size size, out Point start, out Point end)
    {
        double x = ToX(extent, size, longitude);
        start = new Point(x, ToY(extent, size, labelLatitude));
        end = new Point(x, size.Height);
    }
}

using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// A line of one latitude from the label's longitude across the extent, labelled at its left end.
/// </summary>
public sealed class LatitudeGridLine : GridLineBase
{
    private readonly double labelLongitude;
    private readonly double latitude;

    public LatitudeGridLine(double labelLongitude, double latitude, double thickness, Color colour, double fontSize,
        double opacity, bool flag1, bool flag2) : base(thickness, colour, fontSize, opacity, flag1, flag2)
    {
        this.labelLongitude = labelLongitude;
        this.latitude = latitude;
    }

    protected override string Label => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, latitude);

    protected override void GetLine(GeographicExtent extent, Size size, out Point start, out Point end)
    {
        double y = ToY(extent, size, latitude);
        start = new Point(ToX(extent, size, labelLongitude), y);
        end = new Point(size.Width, y);
    }
}

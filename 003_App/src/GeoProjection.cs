using System.Windows;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Utils;
using Point = System.Windows.Point;

/// <summary>
/// Places geographic points, given as (longitude, latitude), in an image through the Mercator
/// projection the map draws with.
/// </summary>
public static class GeoProjection
{
    /// <summary>
    /// The projected top-left and bottom-right corners of the extent.
    /// </summary>
    public static void GetCorners(GeographicExtent extent, out Point topLeft, out Point bottomRight)
    {
        topLeft = Project(extent.MinLongitude, extent.MaxLatitude);
        bottomRight = Project(extent.MaxLongitude, extent.MinLatitude);
    }

    /// <summary>
    /// The pixel of the point in an image of the given size spanning the projected corners; y
    /// counts down from the top.
    /// </summary>
    public static Point ToPixel(Size size, Point topLeft, Point bottomRight, Point point)
    {
        Point projected = Project(point.X, point.Y);
        return new Point((projected.X - topLeft.X) / (bottomRight.X - topLeft.X) * size.Width,
            (projected.Y - topLeft.Y) / (bottomRight.Y - topLeft.Y) * size.Height);
    }

    private static Point Project(double longitude, double latitude)
    {
        double[] projected = { GPSCoordinate.DegreesToRadians(longitude), GPSCoordinate.DegreesToRadians(latitude) };
        MercatorProjection.ProjectMercator(projected, 0, 1);
        return new Point(projected[0], projected[1]);
    }
}

public sealed partial class GridProjection
{ 
   	public GridProjection() {
    }

    /// <summary>
    /// Adds the offset and wraps once past 180. For example, 170 + 20 = 190 becomes -170. Sums at
    /// or below -180 are returned unchanged.
    /// </summary>
    public static double NormalizeLongitude(double value, double offset)
    {
        double longitude = value + offset;

        if (longitude > 180d)
        {
            longitude -= 360d;
        }

        return longitude;
    }

    /// <summary>
    /// Maps a geographic point (X longitude, Y latitude) to pixels. Longitude is placed linearly
    /// across the extent width. Latitude goes through Mercator between the extent's projected top
    /// and bottom, so Y grows downward.
    /// </summary>
    public static System.Windows.Point ToScreenPoint(
        System.Windows.Size size, 
        LorroZo.Core.Geo.Geometry.GeographicExtent extent, 
        System.Windows.Point point, 
        GridProjection.ProjectionOptions options)
    {
        // The array holds (x, y) pairs with x fixed at zero. Only the projected latitudes of the
        // extent top, the extent bottom and the point are used.
        double[] coordinates = new double[] {
            0d, 
            LorroZo.Core.Utils.MathUtils.to_radians(extent.MaxLatitude), 
            0d, 
            LorroZo.Core.Utils.MathUtils.to_radians(extent.MinLatitude), 
            0d, 
            LorroZo.Core.Utils.MathUtils.to_radians(point.Y)
        };

        MercatorProjection.ProjectMercator(coordinates, 0, 3);

        double longitudeOffset = point.X - extent.MinLongitude;

        // For example, a point that projects a quarter of the way up from the extent bottom gets Y
        // = 0.75 * height.
        return new System.Windows.Point() {
            X = (longitudeOffset / extent.Width) * size.Width, 
            Y = (1d - ((coordinates[5] - coordinates[3]) / (coordinates[1] - coordinates[3]))) * size.Height
        };
    }

    /// <summary>
    /// Inverts the vertical mapping: the pixel Y fraction is placed in the projected latitude range
    /// and then unprojected. Longitude stays linear. With width 200, X 50, extent width 4 and
    /// minimum 178, the result is 179, while X 150 gives 181, which wraps to -179.
    /// </summary>
    public static System.Windows.Point ToGeographicPoint(
        System.Windows.Size size, 
        LorroZo.Core.Geo.Geometry.GeographicExtent extent, 
        System.Windows.Point point)
    {
        // extent in Mercator
        double[] extentCoordinates = new double[4]
        {
            0d,
            LorroZo.Core.Utils.MathUtils.to_radians(extent.MaxLatitude),
            0d,
            LorroZo.Core.Utils.MathUtils.to_radians(extent.MinLatitude)
        };

        MercatorProjection.ProjectMercator(extentCoordinates, 0, 2);

        double[] pointCoordinates = new double[2]
        {
            ((point.X / size.Width) * (extentCoordinates[2] - extentCoordinates[0])) + extentCoordinates[0],
            (1d - (point.Y / size.Height)) * (extentCoordinates[1] - extentCoordinates[3]) + extentCoordinates[3]
        };

        MercatorProjection.UnprojectMercator(pointCoordinates, 0, 1);

        return new System.Windows.Point() {
            X = NormalizeLongitude(point.X / size.Width * extent.Width, extent.MinLongitude),
            Y = LorroZo.Core.Utils.MathUtils.to_degrees(pointCoordinates[1])
        };
    }
}

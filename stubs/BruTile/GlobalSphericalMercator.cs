// Stands in for BruTile.Predefined.GlobalSphericalMercator (BruTile is not served by any package
// registry): the web-mercator tile schema, its row direction and zoom range.
namespace BruTile.Predefined
{
    public class GlobalSphericalMercator : ITileSchema
    {
        public GlobalSphericalMercator(YAxis yAxis, int minZoomLevel, int maxZoomLevel)
        {
            YAxis = yAxis;
            MinZoomLevel = minZoomLevel;
            MaxZoomLevel = maxZoomLevel;
        }

        public string Name => "GlobalSphericalMercator";

        public string Srs => "EPSG:3857";

        public string Format => "png";

        public YAxis YAxis { get; }

        public int MinZoomLevel { get; }

        public int MaxZoomLevel { get; }
    }
}

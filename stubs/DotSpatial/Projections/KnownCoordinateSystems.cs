// Stands in for DotSpatial.Projections' KnownCoordinateSystems (DotSpatial is not served by any
// package registry). Only Geographic.World.WGS1984 is provided.

namespace DotSpatial.Projections
{
    public static class KnownCoordinateSystems
    {
        public static class Geographic
        {
            public static class World
            {
                /// <summary>WGS 84 longitude/latitude in degrees (EPSG:4326).</summary>
                public static ProjectionInfo WGS1984 { get; } = ProjectionInfo.FromEpsgCode(4326);
            }
        }
    }
}

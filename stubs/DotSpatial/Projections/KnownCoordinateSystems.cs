// Stands in for DotSpatial.Projections' KnownCoordinateSystems (DotSpatial is not served by any
// package registry). Only the systems ProjectionInfo can build are provided: Geographic.World
// (WGS1984) and Projected.UtmWgs1984 (WGS1984UTMZone1N..60N, 1S..60S).
using System.Collections.Generic;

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

            /// <summary>The category of that name, or null when there is none.</summary>
            public static CoordinateSystemCategory GetCategory(string name)
            {
                return name == "World" ? new CoordinateSystemCategory(new Dictionary<string, int> { { "WGS1984", 4326 } }) : null;
            }
        }

        public static class Projected
        {
            /// <summary>The category of that name, or null when there is none.</summary>
            public static CoordinateSystemCategory GetCategory(string name)
            {
                if (name != "UtmWgs1984")
                    return null;
                var codes = new Dictionary<string, int>();
                for (int zone = 1; zone <= 60; zone++)
                {
                    codes.Add("WGS1984UTMZone" + zone + "N", 32600 + zone);
                    codes.Add("WGS1984UTMZone" + zone + "S", 32700 + zone);
                }
                return new CoordinateSystemCategory(codes);
            }
        }
    }
}

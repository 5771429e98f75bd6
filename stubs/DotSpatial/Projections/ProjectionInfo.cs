// Stands in for DotSpatial.Projections' ProjectionInfo (DotSpatial is not served by any package
// registry). Hands the work to ProjNET; ProjNET has no EPSG database, so only the codes below
// are known: 4326, 3857 and the WGS 84 UTM zones 32601..32660 / 32701..32760.
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    /// <summary>A coordinate reference system, identified by its EPSG code.</summary>
    public sealed class ProjectionInfo
    {
        private ProjectionInfo(int epsgCode, CoordinateSystem coordinateSystem)
        {
            EpsgCode = epsgCode;
            CoordinateSystem = coordinateSystem;
        }

        internal int EpsgCode { get; }

        internal CoordinateSystem CoordinateSystem { get; }

        /// <exception cref="ArgumentException">The code is not one this stand-in can build.</exception>
        public static ProjectionInfo FromEpsgCode(int code)
        {
            return new ProjectionInfo(code, Build(code));
        }

        private static CoordinateSystem Build(int code)
        {
            if (code == 4326)
                return GeographicCoordinateSystem.WGS84;
            if (code == 3857)
                return WebMercator();
            if (code >= 32601 && code <= 32660)
                return ProjectedCoordinateSystem.WGS84_UTM(code - 32600, true);
            if (code >= 32701 && code <= 32760)
                return ProjectedCoordinateSystem.WGS84_UTM(code - 32700, false);
            throw new ArgumentException(
                "EPSG:" + code + " is not supported; known codes are 4326, 3857, 32601-32660 and 32701-32760.",
                nameof(code));
        }

        /// <summary>EPSG:3857, WGS 84 / Pseudo-Mercator: spherical Mercator with radius a on WGS 84 coordinates.</summary>
        private static CoordinateSystem WebMercator()
        {
            var factory = new CoordinateSystemFactory();
            var parameters = new List<ProjectionParameter>
            {
                new ProjectionParameter("semi_major", 6378137.0),
                new ProjectionParameter("semi_minor", 6378137.0),
                new ProjectionParameter("latitude_of_origin", 0.0),
                new ProjectionParameter("central_meridian", 0.0),
                new ProjectionParameter("scale_factor", 1.0),
                new ProjectionParameter("false_easting", 0.0),
                new ProjectionParameter("false_northing", 0.0),
            };
            var projection = factory.CreateProjection("Popular Visualisation Pseudo-Mercator",
                "popular_visualisation pseudo-mercator", parameters);
            return factory.CreateProjectedCoordinateSystem("WGS 84 / Pseudo-Mercator",
                GeographicCoordinateSystem.WGS84, projection, LinearUnit.Metre,
                new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
        }

        public override string ToString() => "EPSG:" + EpsgCode + " " + CoordinateSystem.Name;
    }
}

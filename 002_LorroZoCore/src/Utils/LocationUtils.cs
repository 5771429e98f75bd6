using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

namespace LorroZo.Core.Utils
{
    public static class LocationUtils
    {
        /// <summary>
        /// Plane point in degrees: X is the longitude, Y the latitude.
        /// </summary>
        public static DoublePoint LatLonToDoublePoint(Point point)
        {
            return new DoublePoint(point.Longitude, point.Latitude);
        }
    }
}

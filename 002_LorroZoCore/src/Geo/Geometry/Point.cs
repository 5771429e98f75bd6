/*
 * Holds a mutable latitude/longitude pair in degrees, with static range checks, a zero-area extent
 * and a clone, and a subclass that adds a float Z value.
 */
using System;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// A Geographic point in Lat, Lon
    /// </summary>
    [Serializable]
    public class Point : IGeographicExtentProvider, IPoint, ICloneable
    {
        public Point(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        private Point()
        {
        }


        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public static bool ValidLongitude(double longitude) => longitude is >= -180.0 and <= 180.0;
        /// <summary>
        /// Accepts latitudes from -75 to 80 inclusive, a narrower and unequal band compared with
        /// the inclusive ±180 allowed for longitude.
        /// </summary>
        public static bool ValidLatitude(double latitude) => latitude is >= -75 and <= 80;
        public static bool CoordinatesWithinRange(double latitude, double longitude) => ValidLatitude(latitude) && ValidLongitude(longitude);

        /// <summary>
        /// A new extent is built on every read, with both corners at this point, so it has no width
        /// or height.
        /// </summary>
        public GeographicExtent Extent => new GeographicExtent(Longitude, Latitude, Longitude, Latitude);

        object ICloneable.Clone()
        {
            return Clone();
        }

        public virtual Point Clone()
        {
            return new Point(Latitude, Longitude);
        }

        public override string ToString()
        {
            // Formats as latitude, colon, longitude using the current culture, so the decimal
            // separator can differ between machines.
            return string.Format("{0}:{1}", Latitude, Longitude);
        }
    }

    /// <summary>
    /// A geographic point in Lat, Lon, Z
    /// </summary>
    public class PointZ : Point
    {
        private float _z;

        public PointZ(double latitude, double longitude, float z) : base(latitude, longitude)
        {
            Z = z;
        }

        public float Z
        {
            get => _z;
            set => _z = value;
        }
    }
}

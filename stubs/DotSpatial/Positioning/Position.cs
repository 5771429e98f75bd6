// Stands in for DotSpatial.Positioning's Position (DotSpatial is not served by any package
// registry). Geodesy on the ellipsoid is done by Vincenty's formulae (see Vincenty.cs).

namespace DotSpatial.Positioning
{
    /// <summary>A point on the earth given by latitude and longitude.</summary>
    public struct Position
    {
        public Position(Latitude latitude, Longitude longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        /// <summary>Geodesic distance to <paramref name="other"/> on WGS 84, in metres.</summary>
        public Distance DistanceTo(Position other) => DistanceTo(other, Ellipsoid.Wgs1984);

        /// <summary>Geodesic distance to <paramref name="other"/> on the given ellipsoid, in metres.</summary>
        public Distance DistanceTo(Position other, Ellipsoid ellipsoid)
        {
            Vincenty.Inverse(ellipsoid ?? Ellipsoid.Wgs1984,
                Latitude.DecimalDegrees, Longitude.DecimalDegrees,
                other.Latitude.DecimalDegrees, other.Longitude.DecimalDegrees,
                out double meters, out _);
            return Distance.FromMeters(meters);
        }

        /// <summary>Initial geodesic bearing towards <paramref name="other"/> on WGS 84.</summary>
        public Azimuth BearingTo(Position other) => BearingTo(other, Ellipsoid.Wgs1984);

        /// <summary>Initial geodesic bearing towards <paramref name="other"/> on the given ellipsoid.</summary>
        public Azimuth BearingTo(Position other, Ellipsoid ellipsoid)
        {
            Vincenty.Inverse(ellipsoid ?? Ellipsoid.Wgs1984,
                Latitude.DecimalDegrees, Longitude.DecimalDegrees,
                other.Latitude.DecimalDegrees, other.Longitude.DecimalDegrees,
                out _, out double bearing);
            return new Azimuth(bearing);
        }

        /// <summary>
        /// The point reached by following the geodesic that leaves this position on
        /// <paramref name="bearing"/> for <paramref name="distance"/>. A negative distance goes
        /// the other way along the same geodesic.
        /// </summary>
        public Position TranslateTo(Angle bearing, Distance distance, Ellipsoid ellipsoid)
        {
            Vincenty.Direct(ellipsoid ?? Ellipsoid.Wgs1984,
                Latitude.DecimalDegrees, Longitude.DecimalDegrees,
                bearing.DecimalDegrees, distance.ToMeters().Value,
                out double lat, out double lon);
            return new Position(new Latitude(lat), new Longitude(lon));
        }

        public override string ToString() => Latitude + ", " + Longitude;
    }
}

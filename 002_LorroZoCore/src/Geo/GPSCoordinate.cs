/*
 * Stores a latitude and longitude in degrees and offers static geodesy helpers: range checks,
 * finding a destination from a distance and bearing, and converting between metre offsets from an
 * origin and coordinates. Offsets use x positive east and y positive south, and the longitude_at_
 * and latitude_at_distance_from_origin_metres methods map offsets back to coordinates in the same
 * convention as the distance_from_origin pair. position_at_distance_and_bearing does its own
 * spherical maths; the other distance and bearing work goes through DotSpatial Position objects
 * built on each call.
 */
using System;

using LorroZo.Core.Utils;
using DotSpatial.Positioning;

namespace LorroZo.Core.Geo
{
    public class GPSCoordinate
    {
        double lat;
        double lon;

        #region Public Methods

        /// <summary>
        /// Values are stored as given; no range check runs here or in the setters.
        /// </summary>
        public GPSCoordinate(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude
        {
            get { return this.lat; }
            set { this.lat = value; }
        }

        public double Longitude
        {
            get { return this.lon; }
            set { this.lon = value; }
        }

        public static bool valid_longitude(double longitude)
        {
            return (longitude >= -180 && longitude <= 180);
        }

        /// <summary>
        /// The latitude band is -75 to 80, narrower than the ±90 of
        /// GPSCoordinateConverter.IsValidLatitude; CoordinatesWithinRange repeats these bounds
        /// inline.
        /// </summary>
        public static bool valid_latitude(double latitude)
        {
            return (latitude >= -75 && latitude <= 80);
        }

        public static bool CoordinatesWithinRange(double latitude, double longitude)
        {
            bool lat_ok = (latitude >= -75) && (latitude <= 80);
            bool lon_ok = (longitude >= -180) && (longitude <= 180);
            return lat_ok && lon_ok;
        }

        /// <summary>
        /// Returns the destination GPS coordinate given the origin coordinate, a distance, and a bearing.
        /// </summary>
        public static void position_at_distance_and_bearing(GPSCoordinate origin, double distance_m, double bearing, out double latitude, out double longitude)
        {
            double distance_km = UnitsConversion.metres_to_km(distance_m);
            
            // The origin is converted from degrees, but bearing goes straight into Math.Cos and
            // Math.Sin, so it is in radians; the outputs are turned back into degrees at the end.
            double lat1 = MathUtils.to_radians(origin.Latitude);
            double lon1 = MathUtils.to_radians(origin.Longitude);
            // Distance divided by the radius constant (in km) is the travelled angle in radians.
            double d_div_r = distance_km / 6378.137;
            double d_lat = d_div_r * Math.Cos(bearing);
            latitude = lat1 + d_lat;
            // d_psi is the change in Mercator-stretched latitude; dividing d_lat by it gives the
            // factor that keeps the bearing constant along a rhumb line.
            double d_psi = Math.Log(Math.Tan(latitude / 2.0 + Math.PI / 4.0) / Math.Tan(lat1 / 2.0 + Math.PI / 4.0));
            double q = Math.Cos(lat1);
            // On an almost east-west course d_psi is near zero, so q keeps cos(lat1) instead of
            // dividing by it.
            if (Math.Abs(d_psi) > 1e-12)
            {
                q = d_lat / d_psi;
            }
            double d_lon = d_div_r * Math.Sin(bearing) / q;
            // A latitude past a pole is folded back: 1.7 rad becomes π − 1.7 ≈ 1.44.
            if (Math.Abs(latitude) > Math.PI / 2.0)
            {
                latitude = latitude > 0 ? Math.PI - latitude : -Math.PI - latitude;
            }
            // Wraps into [-π, π): 3.5 rad gives 12.92 mod 6.28 = 0.36, minus π = -2.78. From (0,0)
            // at bearing 0, d_lon is 0 and the longitude stays 0.
            longitude = (lon1 + d_lon + 3.0 * Math.PI) % (2.0 * Math.PI) - Math.PI;

            latitude = MathUtils.to_degrees(latitude);
            longitude = MathUtils.to_degrees(longitude);
        }

        public static GPSCoordinate position_at_distance_and_bearing(GPSCoordinate origin, double distance_m, double bearing)
        {
            double lat, lon;
            position_at_distance_and_bearing(origin, distance_m, bearing, out lat, out lon);
            return new GPSCoordinate(lat, lon);
        }

        /// <summary>
        /// Signed east-west distance along the origin's latitude, negative when longitude is west
        /// of the origin.
        /// </summary>
        public static double distance_from_origin_x_metres(GPSCoordinate origin, double longitude)
        {
            var origin_position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            var new_position = new Position(new Latitude(origin.Latitude), new Longitude(longitude));

            var dist = origin_position.DistanceTo(new_position).ToMeters().Value;

            if (longitude < origin.Longitude)
            {
                dist = -dist;
            }
            return dist;
        }

        /// <summary>
        /// Signed north-south distance along the origin's longitude, negative when latitude is
        /// north of the origin, so y grows southward.
        /// </summary>
        public static double distance_from_origin_y_metres(GPSCoordinate origin, double latitude)
        {
            var origin_position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            var new_position = new Position(new Latitude(latitude), new Longitude(origin.Longitude));

            var dist = origin_position.DistanceTo(new_position).ToMeters().Value;

            if (latitude > origin.Latitude)
            {
                return dist * -1.0;
            }
            return dist;
        }
        /// <summary>
        /// This function computes the bearing between two points
        /// </summary>
        public static double bearing_point_to_point_degrees(double latitude_one, double longitude_one, double latitude_two, double longitude_two)
        {
            // Determine the bearing between coordinates
            var pos1 = new Position(new Latitude(latitude_one), new Longitude(longitude_one));
            var pos2 = new Position(new Latitude(latitude_two), new Longitude(longitude_two));
            // The result is in degrees, unlike the radian bearing that
            // position_at_distance_and_bearing takes.
            return pos1.BearingTo(pos2).DecimalDegrees;
        }

        public static double longitude_at_distance_from_origin_metres(GPSCoordinate origin, double distance_x)
        {
            var origin_position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            // A non-negative offset goes due east and a negative one due west by the absolute
            // distance, matching the sign used by distance_from_origin_x_metres.
            var bearing = new Angle(distance_x >= 0 ? 90 : 270);
            return origin_position.TranslateTo(bearing, Distance.FromMeters(Math.Abs(distance_x)), Ellipsoid.Wgs1984).Longitude.DecimalDegrees;
        }

        public static double latitude_at_distance_from_origin_metres(GPSCoordinate origin, double distance_y)
        {
            var origin_position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            // Bearing 180 moves south for a positive distance_y, matching the southward y of
            // distance_from_origin_y_metres.
            var bearing = new Angle(180);
            return origin_position.TranslateTo(bearing, Distance.FromMeters(distance_y), Ellipsoid.Wgs1984).Latitude.DecimalDegrees;
        }

        public static double distance_point_to_point_metres(double point_one_latitude, double point_one_longitude, double point_two_latitude, double point_two_longitude)
        {
            var pos1 = new Position(new Latitude(point_one_latitude), new Longitude(point_one_longitude));
            var pos2 = new Position(new Latitude(point_two_latitude), new Longitude(point_two_longitude));
            var d = pos1.DistanceTo(pos2).ToMeters().Value;

            return d;
        }
        #endregion
    }
}

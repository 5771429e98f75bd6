/*
 * Converts between latitude/longitude and local metre offsets from an origin, and between degrees
 * and radians, mostly through DotSpatial Position distance, bearing and translate calls. X offsets
 * are positive east of the origin and Y offsets positive south of it, so a north-up extent maps
 * onto a grid whose Y grows downward. lat_lon_to_int_point and map_extent_to_int32_rect build on
 * the two offset methods to produce Clipper points and integer rectangles. No instance state is
 * shared; GPSCoordinate instances only carry the origin passed to the static helpers.
 */
using System;
using System.Linq;
using LorroZo.Models;
using System.Windows;
using DotSpatial.Positioning;
using ClipperLib;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Utils
{
    public class GPSCoordinate
    {
        public GPSCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Coordinates are accepted only inside these bounds; WHOLE_WORLD below is built from them.
        /// </summary>
        public const double MIN_LATITUDE = -75;
        public const double MAX_LATITUDE = 80;
        public const double MIN_LONGITUDE = -180;
        public const double MAX_LONGITUDE = 180;

        public const double KM_TO_METRES = 1000;
        public const double METRES_TO_KM = 0.001;

        public static GeographicExtent WHOLE_WORLD = new GeographicExtent { MinLatitude = MIN_LATITUDE, MaxLatitude = MAX_LATITUDE, MinLongitude = MIN_LONGITUDE, MaxLongitude = MAX_LONGITUDE };

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public static bool valid_longitude(double longitude)
        {
            return longitude >= MIN_LONGITUDE && longitude <= MAX_LONGITUDE;
        }

        public static bool valid_latitude(double latitude)
        {
            return latitude >= MIN_LATITUDE && latitude <= MAX_LATITUDE;
        }

        /// <summary>
        /// Same test as valid_latitude and valid_longitude combined.
        /// </summary>
        public static bool CoordinatesWithinRange(double latitude, double longitude)
        {
            return latitude >= MIN_LATITUDE && latitude <= MAX_LATITUDE && longitude >= MIN_LONGITUDE && longitude <= MAX_LONGITUDE; 
        }
        /// <summary>
        /// Convert degrees to Radians
        /// </summary>
        /// <param name="angle">in Degrees</param>
        /// <returns>Angle in Radians</returns>
        public static double DegreesToRadians(double angle)
        {
            // MAX_LONGITUDE is 180, so this is the usual pi * angle / 180.
            return Math.PI * angle / MAX_LONGITUDE;
        }

        /// <summary>
        /// Convert Radians to degrees
        /// </summary>
        /// <param name="angle">in Radians</param>
        /// <returns>Angle in Degrees</returns>
        public static double RadiansToDegrees(double angle)
        {
            return (angle * 180.0) / Math.PI;
        }

        /// <summary>
        /// Rhumb-line destination from a distance in metres on a sphere of 6378.137 km, with
        /// bearing used directly in Cos and Sin, so it is taken in radians.
        /// </summary>
        public static void position_at_distance_and_bearing(GPSCoordinate origin, double distance_m, double bearing, out double latitude, out double longitude)
        {
            double lat1;
            double lon1;
            double distance_km = distance_m / KM_TO_METRES;

            lat1 = DegreesToRadians(origin.Latitude);
            lon1 = DegreesToRadians(origin.Longitude);

            double angular_distance = distance_km / 6378.137; // Earth radius

            double ax = angular_distance * Math.Cos(bearing);

            latitude = lat1 + ax;

            double t1 = Math.Tan(latitude / 2 + Math.PI / 4);
            double t2 = Math.Tan(lat1 / 2 + Math.PI / 4);

            // q is the change in Mercator-projected latitude between start and end.
            double q = Math.Log(t1 / t2);

            double q1 = Math.Cos(lat1);

            // When the north-south change is near zero, q would divide by almost nothing, so the
            // cos(lat1) default is kept for east-west travel.
            if(Math.Abs(q) > 0.000000000001){
                 q1 = ax / q;
            }

            double dlon = angular_distance * Math.Sin(bearing) / q1;
            
            // A latitude carried past a pole is reflected back, for example pi/2 + 0.1 becomes
            // pi/2 - 0.1.
            if (Math.Abs(latitude) > Math.PI/2)
            {
                latitude = latitude > 0 ? Math.PI - latitude : -Math.PI - latitude;
            }

            // Wraps longitude into [-pi, pi); for example 3.5 rad becomes 0.3584 + 2pi reduced to
            // 0.3584, minus pi, giving -2.783.
            longitude = ((lon1 + dlon + Math.PI) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI) - Math.PI;
            
            latitude = RadiansToDegrees(latitude);
            longitude = RadiansToDegrees(longitude);

            distance_point_to_point_metres(origin.Latitude, origin.Longitude, latitude, longitude);
           
        }

        /// <summary>
        /// Distance along the origin's latitude; the sign is negative west of the origin.
        /// </summary>
        public static double distance_from_origin_x_metres(GPSCoordinate origin, double longitude)
        {
            Position loc = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            double dist;
            Distance d = loc.DistanceTo(new Position(new Latitude(origin.Latitude), new Longitude(longitude)));

            dist = d.ToMeters().Value;

            if(longitude < origin.Longitude)
            {
                return -dist;
            }

            return dist;
        }

        /// <summary>
        /// Distance along the origin's meridian; the sign is negative north of the origin, matching
        /// a downward Y axis.
        /// </summary>
        public static double distance_from_origin_y_metres(GPSCoordinate origin, double latitude)
        {
            Position loc = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
            double dist;
            Distance d = loc.DistanceTo(new Position(new Latitude(latitude), new Longitude(origin.Longitude)));

            dist = d.ToMeters().Value;

            if(latitude > origin.Latitude)
            {
                return dist * -1;
            }

            return dist;
        }

        public static double bearing_point_to_point_degrees(double latitude_one, double longitude_one, double latitude_two, double longitude_two)
        {

            var latitude1 = new Latitude(latitude_one);
            var longitude1 = new Longitude(longitude_one);
            var latitude2 = new Latitude(latitude_two);
            var longitude2 = new Longitude(longitude_two);

            Position loc = new Position(latitude1, longitude1);

            return loc.BearingTo(new Position(latitude2, longitude2)).DecimalDegrees;
        }

        /// <summary>
        /// Inverse of distance_from_origin_x_metres: a positive distance moves east (90 degrees), a
        /// negative one west (270) by its absolute value, on WGS84.
        /// </summary>
        public static double longitude_at_distance_from_origin_metres(GPSCoordinate origin, double distance_x)
        {
             Position loc = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
             Angle bearing = distance_x >= 0 ? new Angle(90) : new Angle(270);
             double distance = Math.Abs(distance_x);

             return loc.TranslateTo(bearing, Distance.FromMeters(distance), Ellipsoid.Wgs1984).Longitude.DecimalDegrees;
        }

        /// <summary>
        /// Moves due south by distance_y, so a negative distance_y yields a latitude north of the
        /// origin, matching the Y sign of distance_from_origin_y_metres.
        /// </summary>
        public static double latitude_at_distance_from_origin_metres(GPSCoordinate origin, double distance_y)
        {
                Position loc = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));
                Angle bearing = new Angle(180);
                double distance = distance_y;

                return loc.TranslateTo(bearing, Distance.FromMeters(distance), Ellipsoid.Wgs1984).Latitude.DecimalDegrees;

        }

        /// <summary>
        /// Rounds to the nearest int, with halves rounded away from zero.
        /// </summary>
        public static int si_round(double d)
        {
          // Adding half with the sign of d before truncation gives 2.5 to 3, -2.5 to -3 and 2.4 to
          // 2.
          return (int)(d + 0.5 * Math.Sign(d));
        }

        /// <summary>
        /// Shifts each offset by half a cell before dividing by scale, then rounds; for example x
        /// of 10 m with scale 4 gives (10 - 2) / 4 = 2. Math.Round here rounds midpoints to even.
        /// </summary>
        public static IntPoint lat_lon_to_int_point(GPSCoordinate origin, double latitude, double longitude, double scale = 1)
        {
            return new IntPoint(Math.Round(((distance_from_origin_x_metres(origin, longitude) - scale/2) / scale)), 
                Math.Round(((distance_from_origin_y_metres(origin, latitude) - scale/2) / scale)), 0);
        }

        public static Int32Rect map_extent_to_int32_rect(GPSCoordinate origin, GeographicExtent extent)
        {
            // Casts truncate toward zero rather than round.
            int x = (int)distance_from_origin_x_metres(origin, extent.MinLongitude);
            int x2 = (int)distance_from_origin_x_metres(origin, extent.MaxLongitude);

            // The north edge gives the smaller Y because north offsets are negative, so y is the
            // top of the rectangle.
            int y = (int)distance_from_origin_y_metres(origin, extent.MaxLatitude);
            int y2 = (int)distance_from_origin_y_metres(origin, extent.MinLatitude);

            // The +1 counts both edge cells, so width and height are inclusive.
            return new Int32Rect(x, y, x2 - x + 1, y2 - y + 1);
        }

        /// <summary>
        /// Returns an unsigned distance, unlike the signed X and Y offset methods.
        /// </summary>
        public static double distance_point_to_point_metres(double point_one_latitude, double point_one_longitude, double point_two_latitude, double point_two_longitude)
        {
            Position loc1 = new Position(new Latitude(point_one_latitude), new Longitude(point_one_longitude));
            Distance d = loc1.DistanceTo(new Position(new Latitude(point_two_latitude), new Longitude(point_two_longitude)));

            return d.ToMeters().Value;
        }
        
    }
}

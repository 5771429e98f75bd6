/*
 * Static geodesy helpers: a rhumb-line destination formula on a sphere of radius 6378.137 km, plus
 * DotSpatial calls on the WGS 1984 ellipsoid for distance, bearing and moving an origin east-west
 * or north-south. The x/y helpers work in a local metre frame around an origin where x is positive
 * to the east and y is positive to the south, and the inverse helpers take offsets in that same
 * frame. DistanceForPath sums the point-to-point distances along a path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Positioning;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;

namespace LorroZo.Core.Geo.Operations
{
    public class DistanceCalculations
    {
        public DistanceCalculations()
        {
        }


        /// <summary>
        /// Bearing is in radians, since it goes straight into Math.Cos and Math.Sin, while the
        /// output coordinates are in degrees. Example: when d is one degree in radians (about
        /// 0.01745) and bearing is 0, lat2 moves one degree north and longitude is unchanged; with
        /// bearing pi/2 at the equator, q is zero, tc stays cos(0) = 1 and longitude moves one
        /// degree.
        /// </summary>
        public static void position_at_distance_and_bearing(Point origin, double distance_m, double bearing,
                                                            out double latitude, out double longitude)
        {
            var distance_km = UnitsConversion.metres_to_km(distance_m);
            var lat1 = MathUtils.to_radians(origin.Latitude); //from
            double lat2, q, tc;
            var lon1 = MathUtils.to_radians(origin.Longitude); //from
            const double radiusEarthKilometres = 6378.137;
            var d = distance_km / radiusEarthKilometres; //d = angular distance covered on earth's surface
            double dphi;
            double lon;
            dphi = d * Math.Cos(bearing);
            lat2 = lat1 + dphi;
            // q is the difference in Mercator stretched latitude between start and end; dphi / q
            // is the factor that turns the east-west part of the distance into a longitude change.
            q = Math.Log(Math.Tan(lat2 / 2 + Math.PI / 4) / Math.Tan(lat1 / 2 + Math.PI / 4));
            tc = Math.Cos(lat1); //# E-W course becomes ill-conditioned with 0/0
            // On an east-west course q is close to zero, so the cosine of the start latitude is
            // kept as the factor instead of dividing zero by zero.
            if (Math.Abs(q) > 1e-12)
            {
                tc = dphi / q;
            }
            double dlon = d * Math.Sin(bearing) / tc;
            // A course carried past a pole is folded back, so a lat2 of 100 degrees becomes 80.
            if (Math.Abs(lat2) > Math.PI / 2)
            {
                if (lat2 > 0)
                {
                    lat2 = Math.PI - lat2;
                }
                else
                {
                    lat2 = (-Math.PI) - lat2;
                }
            }

            // Wraps longitude into the range -pi to pi; the remainder is shifted to stay
            // non-negative so a very negative sum also wraps.
            lon = (((((lon1 + dlon) + Math.PI) % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI)) - Math.PI;
            latitude = MathUtils.to_degrees(lat2);
            longitude = MathUtils.to_degrees(lon);
        }

        public static Point position_at_distance_and_bearing(Point origin, double distance_m, double bearing)
        {
            position_at_distance_and_bearing(origin, distance_m, bearing, out var lat, out var lon);
            return new Point(lat, lon);
        }

        public static double distance_from_origin_x_metres(Point origin, double longitude)
        {
            // Measures along the origin's latitude to the given longitude and makes the result
            // negative when that longitude is west of the origin.
            var position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));

            var distance = position.DistanceTo(new Position(new Latitude(origin.Latitude), new Longitude(longitude)), Ellipsoid.Wgs1984);
            distance = distance.ToMeters();
            var calcDistance = distance.Value;

            return longitude < origin.Longitude ? -calcDistance : calcDistance;
        }

        public static double distance_from_origin_y_metres(Point origin, double latitude)
        {
            var position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));

            var distance = position.DistanceTo(new Position(new Latitude(latitude), new Longitude(origin.Longitude)), Ellipsoid.Wgs1984);
            distance = distance.ToMeters();
            var calcDistance = distance.Value;

            // Positive means south of the origin; a latitude north of it gives a negative
            // distance.
            return latitude <= origin.Latitude ? calcDistance : (-calcDistance);
        }

        public static double bearing_point_to_point_degrees(double latitude_one, double longitude_one, double latitude_two,
                                 double longitude_two)
        {
            var position = new Position(new Latitude(latitude_one), new Longitude(longitude_one));
            var bearing = position.BearingTo(new Position(new Latitude(latitude_two), new Longitude(longitude_two)), Ellipsoid.Wgs1984);

            // Returns the DotSpatial bearing from the first point to the second, in decimal
            // degrees.
            return bearing.DecimalDegrees;
        }

        public static double longitude_at_distance_from_origin_metres(Point origin, double distance_x)
        {
            var position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));

            // Negative offsets move due west (270 degrees) and positive ones due east (90) by the
            // absolute distance, matching the sign of distance_from_origin_x_metres.
            var translatedPosition = position.TranslateTo(new Angle(distance_x < 0 ? 270 : 90),
                Distance.FromMeters(Math.Abs(distance_x)), Ellipsoid.Wgs1984);

            return translatedPosition.Longitude.DecimalDegrees;
        }

        public static double latitude_at_distance_from_origin_metres(Point origin, double distance_y)
        {
            var position = new Position(new Latitude(origin.Latitude), new Longitude(origin.Longitude));

            // Moves along bearing 180, so a positive offset goes south, matching the sign of
            // distance_from_origin_y_metres.
            var translatedPosition = position.TranslateTo(new Angle(180),
                Distance.FromMeters(distance_y), Ellipsoid.Wgs1984);

            return translatedPosition.Latitude.DecimalDegrees;
        }

        public static double distance_point_to_point_metres(double point_one_latitude, double point_one_longitude,
                                  double point_two_latitude, double point_two_longitude)
        {
            var position1 = new Position(new Latitude(point_one_latitude), new Longitude(point_one_longitude));

            var distance = position1.DistanceTo(new Position(new Latitude(point_two_latitude), new Longitude(point_two_longitude)), Ellipsoid.Wgs1984);
            distance = distance.ToMeters();

            return distance.Value;
        }


        /// <summary>
        /// Adds the length of each leg between consecutive points; an empty or single-point path
        /// gives 0.
        /// </summary>
        public static double DistanceForPath(IEnumerable<IPoint> path)
        {
            double distance = 0;
            IPoint lastPoint = null;
            foreach (IPoint point in path)
            {
                if (lastPoint != null)
                {
                    distance += distance_point_to_point_metres(lastPoint.Latitude, lastPoint.Longitude, point.Latitude,
                        point.Longitude);
                }

                lastPoint = point;
            }

            return distance;
        }
    }
}

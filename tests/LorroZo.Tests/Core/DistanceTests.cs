using System.Collections.Generic;
using LorroZo.Core.Geo;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using Xunit;

namespace LorroZo.Tests.Core
{
    public class DistanceTests
    {
        // Vincenty's published test line, Flinders Peak to Buninyong.
        private const double FlindersLat = -37.95103342, FlindersLon = 144.42486789;
        private const double BuninyongLat = -37.65282114, BuninyongLon = 143.92649554;

        [Fact]
        public void Distance_and_bearing_on_the_ellipsoid()
        {
            Assert.Equal(54972.271, DistanceCalculations.distance_point_to_point_metres(FlindersLat, FlindersLon, BuninyongLat, BuninyongLon), 2);
            Assert.Equal(306.86816, DistanceCalculations.bearing_point_to_point_degrees(FlindersLat, FlindersLon, BuninyongLat, BuninyongLon), 3);
            Assert.Equal(54972.271, GPSCoordinate.distance_point_to_point_metres(FlindersLat, FlindersLon, BuninyongLat, BuninyongLon), 2);
        }

        [Fact]
        public void Offsets_from_an_origin_are_signed_and_invert()
        {
            var origin = new Point(50, -5);
            var lon = DistanceCalculations.longitude_at_distance_from_origin_metres(origin, -1000);
            var lat = DistanceCalculations.latitude_at_distance_from_origin_metres(origin, 1000);
            Assert.True(lon < -5 && lat < 50);
            Assert.Equal(-1000, DistanceCalculations.distance_from_origin_x_metres(origin, lon), 3);
            Assert.Equal(1000, DistanceCalculations.distance_from_origin_y_metres(origin, lat), 3);
        }

        [Fact]
        public void Position_at_distance_and_bearing_steps_along_a_rhumb_line()
        {
            // 0.001 rad of arc on the 6378.137 km sphere, due north then due east from the equator.
            var north = DistanceCalculations.position_at_distance_and_bearing(new Point(0, 0), 6378.137, 0);
            Assert.Equal(0.0572958, north.Latitude, 6);
            Assert.Equal(0, north.Longitude, 9);
            GPSCoordinate.position_at_distance_and_bearing(new GPSCoordinate(0, 0), 6378.137, System.Math.PI / 2, out var lat, out var lon);
            Assert.Equal(0, lat, 9);
            Assert.Equal(0.0572958, lon, 6);
            // A step west from -179.99 ends at -180.0472958, which wraps to 179.9527042.
            var west = DistanceCalculations.position_at_distance_and_bearing(new Point(0, -179.99), 6378.137, -System.Math.PI / 2);
            Assert.Equal(179.9527042, west.Longitude, 6);
            LorroZo.Utils.GPSCoordinate.position_at_distance_and_bearing(new LorroZo.Utils.GPSCoordinate(0, -179.99), 6378.137, -System.Math.PI / 2, out _, out lon);
            Assert.Equal(179.9527042, lon, 6);
        }

        [Fact]
        public void Path_length_sums_its_legs()
        {
            var path = new List<IPoint> { new Point(0, 0), new Point(0, 1), new Point(0, 2) };
            Assert.Equal(2 * 111319.491, DistanceCalculations.DistanceForPath(path), 1);
            Assert.Equal(0, DistanceCalculations.DistanceForPath(new List<IPoint> { new Point(1, 1) }));
        }
    }
}

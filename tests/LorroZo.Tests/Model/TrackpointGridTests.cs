using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class TrackpointGridTests
    {
        private static DepthSample Sample(double latitude, double longitude)
        {
            return new DepthSample { Latitude = latitude, Longitude = longitude };
        }

        [Fact]
        public void Keeps_the_first_point_of_each_metre_cell()
        {
            var first = Sample(50.0, -1.0);
            var sameCell = Sample(50.000001, -1.0000001);
            var south = Sample(49.9999, -1.0);
            var grid = new TrackpointGrid(new GPSDepthTrack(new List<DepthSample> { first, sameCell, south }, DateTimeOffset.UtcNow));

            Assert.Equal(50.000001, grid.Origin.Latitude);
            Assert.Equal(-1.0000001, grid.Origin.Longitude);
            Assert.Equal(new[] { first, south }, grid.ToArray());
            Assert.Equal(new[] { 0, 11 }, grid._grid.Keys.ToArray());
        }
    }
}

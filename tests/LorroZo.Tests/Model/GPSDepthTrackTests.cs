using System;
using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class GPSDepthTrackTests
    {
        private static DepthSample Sample(double latitude, double longitude, double depth)
        {
            var sample = new DepthSample { Latitude = latitude, Longitude = longitude };
            sample.SetDepth(depth);
            return sample;
        }

        [Fact]
        public void Extent_and_depth_range_follow_the_points()
        {
            var track = new GPSDepthTrack(new List<DepthSample>
            {
                Sample(50.1, -1.2, 3.5),
                Sample(50.3, -1.0, 12.0),
                Sample(50.2, -1.4, 7.25),
            }, DateTimeOffset.UtcNow);

            track.AddTrackPoint(Sample(49.9, -1.1, 15.5));

            Assert.Equal(49.9, track.Extent.MinLatitude);
            Assert.Equal(50.3, track.Extent.MaxLatitude);
            Assert.Equal(-1.4, track.Extent.MinLongitude);
            Assert.Equal(-1.0, track.Extent.MaxLongitude);
            Assert.Equal(3.5, track.MinDepth);
            Assert.Equal(15.5, track.MaxDepth);
        }
    }
}

using System;
using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class GPSDepthTrackTiltTests
    {
        [Fact]
        public void Applying_the_tilt_keeps_the_vertical_part_of_each_depth()
        {
            var sample = new DepthSample { Latitude = 50.1, Longitude = -1.2 };
            sample.SetDepth(10.0);
            var track = new GPSDepthTrack(new List<DepthSample> { sample }, DateTimeOffset.UtcNow) { TiltDegrees = 60 };

            track.ApplyTilt();

            Assert.Equal(5.0, track.MaxDepth, 6);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class HardnessHistogramTests
    {
        [Fact]
        public void The_histogram_counts_each_reading_and_finds_the_plateau_between_stray_readings()
        {
            // 610 readings spread evenly over 20-80, and one stray reading each at 1 and 200.
            var values = Enumerable.Range(0, 610).Select(i => 20 + i % 61f).Concat(new[] { 1f, 200f });
            var points = values.Select(v =>
            {
                var point = new DepthSample();
                point.SetStoredHardness(eBottomType.PeakSV, v);
                return point;
            }).ToList();
            var layer = new HardnessLayerEntry(new HardnessSettings(), new GPSDepthTrack(points, DateTimeOffset.UtcNow), eBottomType.PeakSV);

            var histogram = new LorroZo.HardnessHistogram(layer, 100);

            Assert.Equal(612, histogram.GetItems().Sum(band => band.GetValue()));
            Assert.True(histogram.FindPlateauBounds(out double lower, out double upper));
            Assert.InRange(lower, 18, 22);
            Assert.InRange(upper, 78, 82);
        }
    }
}

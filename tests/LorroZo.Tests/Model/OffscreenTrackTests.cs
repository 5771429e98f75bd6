using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class OffscreenTrackTests
    {
        [Fact]
        public void Soundings_past_the_grid_give_the_nearest_edge_cell_their_mean()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            var latitude = DistanceCalculations.latitude_at_distance_from_origin_metres(grid.Origin, 2.5);
            var samples = new List<DepthSample>();
            foreach (var depth in new[] { 420, 440 })
            {
                var sample = new DepthSample { Latitude = latitude, Longitude = -0.9995 };
                sample.SetDepth(depth);
                samples.Add(sample);
            }

            DepthGridder.combine_around_gridded_area(grid, new List<GPSDepthTrack> { new GPSDepthTrack(samples, DateTimeOffset.UtcNow) }, false, 0);

            Assert.Equal(430, grid.depth_grid[9, 2]);
            Assert.Equal(2, grid.number_of_populated_points);
        }
    }
}

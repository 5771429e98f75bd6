using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class DepthGridderTests
    {
        [Fact]
        public void Empty_cells_within_the_interpolation_limit_take_the_mean_of_their_neighbours()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);

            var filled = DepthGridder.ApplyMaximumInterpolation(grid, grid.Extent, 2);

            Assert.Equal(730, filled.depth_grid[3, 4]);
            Assert.Equal(int.MaxValue, filled.depth_grid[4, 2]);
            Assert.Equal(4 * 5, filled.number_of_populated_points);
        }

        [Fact]
        public void A_spread_sounding_fills_the_empty_cells_of_its_disc()
        {
            // 1 m cells, one of them holding a depth.
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            var latitude = LorroZo.Core.Geo.Operations.DistanceCalculations.latitude_at_distance_from_origin_metres(grid.Origin, 5.5);
            var longitude = LorroZo.Core.Geo.Operations.DistanceCalculations.longitude_at_distance_from_origin_metres(grid.Origin, 5.5);

            // 3 m deep under a 60 degree swath: a disc of radius 2 cells.
            new DepthSpreader(grid).AddDepthSample(latitude, longitude, 300, 60, 0);

            grid.update_populated_range();
            Assert.Equal(1 + 13, grid.number_of_populated_points);
        }
    }
}

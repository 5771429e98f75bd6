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
    }
}

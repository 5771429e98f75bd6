using System.Linq;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class DepthHistogramTests
    {
        [Fact]
        public void The_surface_bands_share_out_the_whole_water_volume()
        {
            // One 1 m cell 730 cm deep holds 7.3 of volume, split over the bands from the surface.
            var id = GriddedDepthTests.WriteGrid();
            var histogram = new DepthHistogram(gridded_depth_data.Load(id));
            GriddedDepthTests.Delete(id);

            histogram.Recalculate(1, -1);

            Assert.Equal(7.3, histogram.GetTotalVolume(), 6);
            Assert.Equal(7.3, histogram.GetSurfaceBands().Sum(b => b.GetVolume()), 6);
            Assert.Equal(1, histogram.GetCoveredArea());
        }
    }
}

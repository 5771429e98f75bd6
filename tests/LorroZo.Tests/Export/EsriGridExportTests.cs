using System.Globalization;
using System.IO;
using LorroZo.Models;
using LorroZo.Tests.Model;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class EsriGridExportTests
    {
        [Fact]
        public void The_grid_is_written_as_an_ascii_grid_of_negated_metres_with_empty_cells_as_no_data()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "depthsGrd.txt");

            grid.write_esri_grid(file, true);

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(new[] { "ncols         10", "nrows         5", "xllcorner     -1", "yllcorner     49.9999" }, lines[..4]);
            Assert.Equal("NODATA_value  -99999", lines[5]);
            Assert.Equal(6 + 5, lines.Length);
            // Cell (1, 2) holds 730 cm; rows are read every second stored row, so it lands on output row 1.
            Assert.Equal(new[] { "-99999", "-7.3", "-99999" }, lines[6 + 1].Split(' ')[..3]);
            Assert.DoesNotContain("-7.3", lines[6] + lines[6 + 2]);
        }

        [Fact]
        public void The_grid_is_written_with_decimal_points_whatever_the_culture()
        {
            var id = GriddedDepthTests.WriteGrid();
            var grid = gridded_depth_data.Load(id);
            GriddedDepthTests.Delete(id);
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "depthsGrd.txt");
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                grid.write_esri_grid(file, true);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            string[] lines = File.ReadAllLines(file);
            Assert.Equal("yllcorner     49.9999", lines[3]);
            Assert.Equal("-7.3", lines[6 + 1].Split(' ')[1]);
        }
    }
}

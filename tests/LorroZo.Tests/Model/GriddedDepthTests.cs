using System.IO;
using System.IO.Compression;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    // The grid's public constructor and its smoothing use WPF's Int32Rect, so these tests start
    // from a grid file written here in the layout Save writes and Load reads.
    public class GriddedDepthTests
    {
        private const double North = 50, West = -1, South = 49.9999, East = -0.9998;

        // A 10 by 10 grid of 1 m cells (or of the given size), every cell empty but cell (1, 2),
        // which holds 730.
        internal static string WriteGrid(int resolution = 1)
        {
            var id = System.Guid.NewGuid() + ".jps";
            ContourLayerViewModel.get_oldcachepath(id, out var folder, out var path);
            Directory.CreateDirectory(folder);
            using (var writer = new BinaryWriter(new GZipStream(File.Create(path), CompressionMode.Compress)))
            {
                foreach (var v in new[] { North, West, South, North, West, East })
                    writer.Write(v);
                writer.Write(10);
                writer.Write(10);
                writer.Write(resolution);
                for (var cell = 0; cell < 100; ++cell)
                    writer.Write(cell == 21 ? 730 : int.MaxValue);
            }

            return id;
        }

        internal static void Delete(string id)
        {
            ContourLayerViewModel.get_oldcachepath(id, out _, out var path);
            File.Delete(path);
        }

        [Fact]
        public void Soundings_in_one_cell_give_the_cell_their_mean_depth()
        {
            // 2 m cells: 4.5 m east lies in cell 2 (4 to 6 m), where lat_lon_to_int_point puts it.
            var id = WriteGrid(2);
            var grid = gridded_depth_data.Load(id);
            Delete(id);
            var latitude = DistanceCalculations.latitude_at_distance_from_origin_metres(grid.Origin, 5.7);
            var longitude = DistanceCalculations.longitude_at_distance_from_origin_metres(grid.Origin, 4.5);
            var accumulator = new DepthGridAccumulator(grid);

            accumulator.AddDepthSample(latitude, longitude, 400, 0, 0);
            accumulator.AddDepthSample(latitude, longitude, 500, 0, 0);

            var cell = grid.lat_lon_to_int_point(latitude, longitude);
            Assert.Equal(new[] { 2, 2 }, new[] { cell.X, cell.Y });
            Assert.Equal(450, grid.depth_grid[cell.X, cell.Y]);
        }

        [Fact]
        public void A_grid_saved_under_a_new_id_loads_back_the_same()
        {
            var id = WriteGrid();
            var copyId = gridded_depth_data.Load(id).Save(null);
            var copy = gridded_depth_data.Load(copyId);
            Delete(id);
            Delete(copyId);

            Assert.NotEqual(id, copyId);
            Assert.Equal(new[] { 10, 10, 1 }, new[] { copy.Width, copy.Height, copy.Resolution });
            Assert.Equal(new[] { 730, int.MaxValue }, new[] { copy.depth_grid[1, 2], copy.depth_grid[2, 1] });
            Assert.Equal(new[] { North, West, South, East },
                new[] { copy.Origin.Latitude, copy.Origin.Longitude, copy.Extent.MinLatitude, copy.Extent.MaxLongitude });
        }
    }
}

using System.IO;
using LorroZo.FileHandling;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class WaypointCsvExportTests
    {
        [Fact]
        public void Waypoints_are_written_as_rows_of_position_depth_in_the_chosen_units_and_name()
        {
            var collection = new WaypointCollection { Name = "Lake" };
            collection.AddWaypoint(new Waypoint(0, null) { Name = "Reef", Latitude = 51.5, Longitude = -0.25, Depth_cm = 3048 });
            var options = new CSVExportOptions { ColumnHeaders = false, ExportName = true, DepthUnitsSetting = eDepthUnitsSetting.English };
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Lake.csv");

            CsvExporter.ExportWaypoints(collection.Waypoints, options, file);

            Assert.Equal(new[] { "51.5,-0.25,100,Reef" + ExportStrings.FileExtension }, File.ReadAllLines(file));
        }
    }
}

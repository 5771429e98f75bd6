using System;
using System.IO;
using System.Linq;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Import
{
    public class HumminbirdWaypointTests
    {
        [Fact]
        public void A_waypoint_read_from_a_plotter_file_keeps_its_symbol_number_when_written_back()
        {
            string path = Path.GetTempFileName();
            var mark = new Waypoint(0, null)
            {
                Name = "Reef",
                Latitude = 45.5,
                Longitude = -73.25,
                Time = new DateTimeOffset(2020, 5, 1, 12, 0, 0, TimeSpan.Zero),
                WaypointSymbol = new WaypointSymbol { OriginalType = eGPSOriginType.Humminbird, OriginalNumber = 7 }
            };
            try
            {
                HumminbirdFormat.WriteWaypoints(path, new[] { mark }, false, false);
                Waypoint read = HumminbirdFormat.ReadWaypoints(path, false).Single();
                Assert.Equal("Reef", read.Name);
                Assert.Equal(7, read.WaypointSymbol.OriginalNumber);
                Assert.Equal(45.5, read.Latitude, 4);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

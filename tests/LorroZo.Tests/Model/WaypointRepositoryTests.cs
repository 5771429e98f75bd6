using System;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class WaypointRepositoryTests
    {
        [Fact]
        public void A_waypoint_collection_is_written_and_read_back()
        {
            var repository = new WaypointCollectionRepository(TestWorkspace.Create());
            var collection = new WaypointCollection { Name = "Reef", OriginalFilename = "reef.gpx", ColourID = 4, TimeZone = TimeZoneInfo.Utc };
            collection.AddWaypoint(new Waypoint { Name = "Wreck", Latitude = 60.5, Longitude = 5.25, Depth_cm = 1250, Time = new DateTimeOffset(2020, 5, 1, 12, 0, 0, TimeSpan.FromHours(2)), WaypointSymbol = new WaypointSymbol { LorrozoSymbol = WaypointSymbol.eWaypointSymbolId.Wreck } });

            var read = (WaypointCollection)repository.Load(repository.Insert(collection));

            Assert.Equal(("Reef", "reef.gpx", 4), (read.Name, read.OriginalFilename, read.ColourID));
            var waypoint = Assert.Single(read.Waypoints);
            Assert.Equal(("Wreck", 60.5, 5.25, 1250.0), (waypoint.Name, waypoint.Latitude, waypoint.Longitude, waypoint.Depth_cm));
            Assert.Equal(collection.Waypoints[0].Time, waypoint.Time);
            Assert.Equal(WaypointSymbol.eWaypointSymbolId.Wreck, waypoint.Symbol);
            Assert.Equal(collection.Waypoints[0].Id, waypoint.Id);
        }

        [Fact]
        public void Loading_an_unknown_collection_id_fails()
        {
            var ex = Assert.Throws<Exception>(() => new WaypointCollectionRepository(TestWorkspace.Create()).Load(42));
            Assert.Contains("42", ex.Message);
        }
    }
}

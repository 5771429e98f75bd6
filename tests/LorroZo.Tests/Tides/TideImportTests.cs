using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Xunit;

namespace LorroZo.Tests.Tides
{
    [Collection("Open workspace")]
    public class TideImportTests
    {
        [Fact]
        public void Imported_tide_events_join_the_station_and_replace_a_stored_event_at_the_same_time()
        {
            var repository = new TideStationRepository(OpenWorkspaceCollection.Open());
            var noon = new DateTimeOffset(2021, 3, 1, 12, 0, 0, TimeSpan.Zero);
            var station = new TideStation(-1) { Name = "Harbour", TimeZone = TimeZoneInfo.Utc };
            station.TidePoints = new List<TideOffsetPoint> { new TideOffsetPoint { Time = noon, Depth_cm = 10 } };
            repository.Insert(station);

            new TideOffsetUpdate(station, new List<TideOffsetPoint>
            {
                new TideOffsetPoint { Time = noon.AddHours(6), Depth_cm = 140 },
                new TideOffsetPoint { Time = noon, Depth_cm = 25 }
            }).getExecute().Invoke();

            var stored = ((TideStation)repository.Load(station.Id)).TidePoints;
            Assert.Equal(new[] { 25d, 140d }, stored.Select(p => p.Depth_cm));
        }
    }
}

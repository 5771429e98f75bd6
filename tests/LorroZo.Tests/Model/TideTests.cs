using System;
using System.Collections.Generic;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class TideTests
    {
        static readonly DateTimeOffset Noon = new DateTimeOffset(2020, 6, 1, 12, 0, 0, TimeSpan.Zero);

        [Fact]
        public void A_tide_station_is_written_and_read_back_with_its_points()
        {
            var repository = new TideStationRepository(TestWorkspace.Create());
            var station = new TideStation(-1) { Name = "Harbour", TimeZone = TimeZoneInfo.Utc };
            station.TidePoints = new List<TideOffsetPoint>
            {
                new TideOffsetPoint { Time = Noon.AddHours(1), Depth_cm = 80 },
                new TideOffsetPoint { Time = Noon, Depth_cm = 20 },
            };

            var loaded = (TideStation)repository.Load(repository.Insert(station));

            Assert.Equal("Harbour", loaded.Name);
            Assert.Equal(Noon, loaded.StartDate);
            Assert.Equal(Noon.AddHours(1), loaded.EndDate);
        }

        [Fact]
        public void Loading_an_unknown_tide_station_throws()
        {
            var repository = new TideStationRepository(TestWorkspace.Create());

            Assert.Throws<KeyNotFoundException>(() => repository.Load(42));
        }

        [Fact]
        public void The_tide_offset_between_two_points_is_interpolated()
        {
            var station = new TideStation(1);
            station.TidePoints = new List<TideOffsetPoint>
            {
                new TideOffsetPoint { Time = Noon, Depth_cm = 20 },
                new TideOffsetPoint { Time = Noon.AddHours(1), Depth_cm = 80 },
            };

            var range = new TideOffsetTimeRange(station, Noon, Noon.AddHours(2));

            Assert.Equal(35, range.OffsetAtTime(Noon.AddMinutes(15)), 6);
        }
    }
}

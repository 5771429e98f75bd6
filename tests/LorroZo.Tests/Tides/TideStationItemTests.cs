using System;
using System.Collections.Generic;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Views;
using Xunit;

namespace LorroZo.Tests.Tides
{
    [Collection("Open workspace")]
    public class TideStationItemTests
    {
        [Fact]
        public void A_time_zone_chosen_on_the_station_view_is_stored_and_shown_on_its_chart()
        {
            var repository = new TideStationRepository(OpenWorkspaceCollection.Open());
            var station = new TideStation(-1) { Name = "Harbour", TimeZone = TimeZoneInfo.Utc, TidePoints = new List<TideOffsetPoint>() };
            repository.Insert(station);
            var item = new TideStationItem(station);
            var zone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo");

            item.SelectedTimeZone = zone;

            Assert.Equal(zone.Id, ((TideStation)repository.Load(station.Id)).TimeZone.Id);
            Assert.Same(zone, item.TideControlViewModel.TimeZone);
        }
    }
}

using System;
using System.Linq;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Shell
{
    [Collection("Open workspace")]
    public class ItemActionTests
    {
        [Fact]
        public void The_item_action_writes_an_item_to_the_workspace_through_its_repository()
        {
            var database = OpenWorkspaceCollection.Open();
            var progress = new ProgressReport();

            ItemActionCommand.ExecuteForItem(new WaypointCollection { Name = "Reef", OriginalFilename = "reef.gpx", TimeZone = TimeZoneInfo.Utc }, progress);

            var rows = database.GetDataTable("SELECT name FROM waypoint_waypoint_collections").Rows;
            Assert.Equal("Reef", Assert.Single(rows.Cast<System.Data.DataRow>())["name"]);
            Assert.Equal(100, progress.OverallPercent);
        }
    }
}

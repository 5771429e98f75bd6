using LorroZo.Models;
using Views;
using Xunit;

namespace LorroZo.Tests.Waypoints
{
    public class WaypointNotesTabTests
    {
        [Fact]
        public void New_on_the_notes_tab_adds_a_note_to_the_waypoint_and_selects_it()
        {
            var waypoint = new Waypoint(3);
            var tab = new WaypointExportTab(waypoint, waypoint.Notes);

            tab.NewAsset.Execute(null);

            var note = Assert.IsType<SonarNote>(Assert.Single(waypoint.Notes));
            Assert.Same(note, tab.SelectedAsset);
            Assert.Equal(1, tab.SelectedAssetNumber);
        }
    }
}

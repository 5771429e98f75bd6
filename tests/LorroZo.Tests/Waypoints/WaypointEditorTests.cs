using System;
using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Views;
using Xunit;

namespace LorroZo.Tests.Waypoints
{
    [Collection("Open workspace")]
    public class WaypointEditorTests
    {
        [Fact]
        public void A_note_edited_in_the_waypoint_dialog_is_kept_with_its_new_text()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var collection = new WaypointCollection { Name = "Lake", TimeZone = TimeZoneInfo.Utc };
            var waypoint = new Waypoint { Name = "Wreck", Latitude = 60.5, Longitude = 5.25, WaypointSymbol = new WaypointSymbol { OriginalName = "pin" } };
            waypoint.Notes.Add(new SonarNote { Note = "Mast", Time = new DateTimeOffset(2021, 6, 1, 10, 0, 0, TimeSpan.Zero) });
            collection.AddWaypoint(waypoint);
            collection.Id = repository.Insert(collection);
            var editor = new WaypointEditor(waypoint);

            ((SonarNote)editor.WaypointAssets[0].SelectedAsset).Note = "Mast and boiler";
            // Applying ends by selecting the collection in the waypoint sets panel, a WPF type that
            // can't load here; the edit is stored before that.
            Record.Exception(() => editor.ApplyChangesCommand.Execute(null));

            Assert.Equal("Mast and boiler", ((SonarNote)Assert.Single(waypoint.Notes)).Note);
            var stored = ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Single();
            Assert.Equal("Mast and boiler", ((SonarNote)Assert.Single(stored.Notes)).Note);
        }
    }
}

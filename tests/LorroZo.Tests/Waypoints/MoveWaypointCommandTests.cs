using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Xunit;

namespace LorroZo.Tests.Waypoints
{
    [Collection("Open workspace")]
    public class MoveWaypointCommandTests
    {
        [Fact]
        public void A_dragged_waypoint_is_stored_where_it_lies_and_undo_stores_it_back_where_the_drag_began()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var collection = WaypointCopyCommandTests.Stored(repository, "Lake", "Wreck");
            var waypoint = collection.Waypoints.Single();
            var undo = new UndoRedoManager(null);

            waypoint.Latitude = 60.75;
            waypoint.Longitude = 5.5;
            undo.Execute(new MoveWaypointCommand(collection, waypoint, 5.25, 60.5));
            var moved = ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Single();
            undo.Undo();
            var back = ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Single();

            Assert.Equal((60.75, 5.5), (moved.Latitude, moved.Longitude));
            Assert.Equal((60.5, 5.25), (back.Latitude, back.Longitude));
            Assert.Equal((60.5, 5.25), (waypoint.Latitude, waypoint.Longitude));
        }
    }
}

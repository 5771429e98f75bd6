using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Xunit;

namespace LorroZo.Tests.Waypoints
{
    /// <summary>
    /// The deletes by id run the given double-quoted SQL, so they need a SQLite that reads a
    /// double-quoted word that names no column as a string.
    /// </summary>
    [Collection("Open workspace")]
    public class WaypointDeleteTests
    {
        [Fact]
        public void A_deleted_waypoint_leaves_its_collection_and_its_rows_and_undo_brings_it_back_to_both()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var collection = WaypointCopyCommandTests.Stored(repository, "Lake", "Wreck", "Reef");
            var manager = new UndoRedoManager(null);

            manager.Execute(new WaypointDeleteAction(collection, collection.Waypoints[0]));
            var afterDelete = ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Select(w => w.Name).ToArray();
            manager.Undo();

            Assert.Equal(new[] { "Reef" }, afterDelete);
            Assert.Equal(new[] { "Reef", "Wreck" }, collection.Waypoints.Select(w => w.Name));
            Assert.Equal(new[] { "Reef", "Wreck" }, ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Select(w => w.Name));
        }

        [Fact]
        public void A_deleted_collection_takes_its_waypoint_rows_so_a_new_collection_under_its_id_starts_empty()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var collection = WaypointCopyCommandTests.Stored(repository, "Lake", "Wreck");

            repository.Delete(new List<NamedRecord> { collection });
            var next = WaypointCopyCommandTests.Stored(repository, "Sea");

            Assert.Equal(collection.Id, next.Id);
            Assert.Empty(((WaypointCollection)repository.Load(next.Id)).Waypoints);
        }
    }
}

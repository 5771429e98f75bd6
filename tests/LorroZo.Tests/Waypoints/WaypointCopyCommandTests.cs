using System;
using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Xunit;

namespace LorroZo.Tests.Waypoints
{
    [Collection("Open workspace")]
    public class WaypointCopyCommandTests
    {
        internal static WaypointCollection Stored(WaypointCollectionRepository repository, string name, params string[] waypoints)
        {
            var collection = new WaypointCollection { Name = name, TimeZone = TimeZoneInfo.Utc };
            foreach (var waypoint in waypoints)
                collection.AddWaypoint(new Waypoint { Name = waypoint, Latitude = 60.5, Longitude = 5.25, WaypointSymbol = new WaypointSymbol { OriginalName = "pin" } });
            collection.Id = repository.Insert(collection);
            return collection;
        }

        private static string[] StoredNames(WaypointCollectionRepository repository, WaypointCollection collection)
        {
            return ((WaypointCollection)repository.Load(collection.Id)).Waypoints.Select(w => w.Name).ToArray();
        }

        [Fact]
        public void Copying_waypoints_to_a_collection_stores_copies_there_and_keeps_the_originals()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var source = Stored(repository, "Source", "Wreck");
            var target = Stored(repository, "Target");

            new WaypointCopyCommand(source.Waypoints.ToList(), target, false).Execute(null);

            var copy = Assert.Single(target.Waypoints);
            Assert.NotSame(source.Waypoints.Single(), copy);
            Assert.Same(target, copy.WaypointCollection);
            Assert.Equal(new[] { "Wreck" }, StoredNames(repository, target));
            Assert.Equal(new[] { "Wreck" }, StoredNames(repository, source));
        }

        [Fact]
        public void Moving_waypoints_takes_them_out_of_their_own_collection_and_its_rows()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var source = Stored(repository, "Source", "Wreck", "Reef");
            var target = Stored(repository, "Target");

            new WaypointCopyCommand(source.Waypoints.Take(1).ToList(), target, true).Execute(null);

            Assert.Equal(new[] { "Reef" }, source.Waypoints.Select(w => w.Name));
            Assert.Equal(new[] { "Reef" }, StoredNames(repository, source));
            Assert.Equal(new[] { "Wreck" }, StoredNames(repository, target));
        }

        [Fact]
        public void Undoing_a_waypoint_delete_puts_each_waypoint_back_in_its_own_collection_and_rows()
        {
            var repository = new WaypointCollectionRepository(OpenWorkspaceCollection.Open());
            var lake = Stored(repository, "Lake", "Wreck");
            var sea = Stored(repository, "Sea", "Reef");
            var manager = new UndoRedoManager(null);

            manager.Execute(new WaypointCollectionSync(lake.Waypoints.Concat(sea.Waypoints).ToList()));
            Assert.Empty(StoredNames(repository, sea));
            manager.Undo();

            Assert.Equal(new[] { "Wreck" }, lake.Waypoints.Select(w => w.Name));
            Assert.Equal(new[] { "Reef" }, StoredNames(repository, sea));
            Assert.Equal(new[] { "Wreck" }, StoredNames(repository, lake));
        }
    }
}

using System.Linq;
using LorroZo.Models;
using LorroZo.Tests.Model;
using Views;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class UserMapStoreTests
    {
        /// <summary>
        /// The user-map editor stores the map's groups after each change of a path: the groups as
        /// they are now take the place of those stored before.
        /// </summary>
        [Fact]
        public void A_drawn_path_is_stored_with_its_group_and_read_back_once()
        {
            var database = TestWorkspace.Create();
            var repository = new MapRepository(database);
            var group = new LayerGroup("Paths", GpsDepthPath.ePathType.CustomPath, 20);
            var map = new UserMap("Harbour", new MapPath[] { group }, 0);
            map.Id = repository.Insert(map);

            group.HandleItem(new GpsDepthPath(new[] { new CoordinateRecord(59.90, 10.70, 0), new CoordinateRecord(59.91, 10.72, 1) }, 250)
            {
                PathType = GpsDepthPath.ePathType.CustomPath
            });
            repository.UpdateGroups(map);
            repository.UpdateGroups(map);

            var stored = Assert.IsType<UserMap>(repository.Load(map.Id));
            var storedGroup = Assert.IsType<LayerGroup>(Assert.Single(stored.Groups));
            Assert.Equal("Paths", storedGroup.Name);
            Assert.True(storedGroup.IsEditable);
            var path = Assert.Single(storedGroup.Items);
            Assert.Equal(250, path.Depth_cm);
            Assert.Equal(2, path.Path.Count);
            Assert.Equal(10.72, path.Path[1].GetLongitude(), 9);
            Assert.Equal(59.91, path.Path[1].GetLatitude(), 9);
        }

        /// <summary>
        /// A map read back lets the same groups be edited as a new map: custom points, not custom
        /// polygons.
        /// </summary>
        [Fact]
        public void A_stored_map_keeps_its_custom_points_editable()
        {
            var repository = new MapRepository(TestWorkspace.Create());
            var map = new UserMap("Harbour", new MapPath[]
            {
                new LayerGroup("Points", GpsDepthPath.ePathType.CustomPoint, 20),
                new LayerGroup("Polygons", GpsDepthPath.ePathType.CustomPolygon, 50)
            }, 0);
            map.Id = repository.Insert(map);

            var stored = Assert.IsType<UserMap>(repository.Load(map.Id));
            Assert.True(stored.Groups.Single(g => g.Type == GpsDepthPath.ePathType.CustomPoint).IsEditable);
            Assert.False(stored.Groups.Single(g => g.Type == GpsDepthPath.ePathType.CustomPolygon).IsEditable);
        }
    }
}

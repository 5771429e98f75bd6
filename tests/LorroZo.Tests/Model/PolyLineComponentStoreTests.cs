using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class PolyLineComponentStoreTests
    {
        [Fact]
        public void Polyline_components_are_saved_and_loaded_with_their_points_and_style()
        {
            var database = TestWorkspace.Create();
            var layer = new PolyLineMapLayer(new LineStyle2(), "Lines", MapLayer.eProjectMapLayerType.PolyLine, false);
            layer.AddComponents(new[]
            {
                new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(1, 2), new Point(3, 4) }), new LineStyle2 { LineWidth = 3 }),
                new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(5, 6) }), new LineStyle2()),
            });

            PolyLineComponentStore.SaveComponents(database, layer.GetItems());
            var ids = layer.GetItems().Select(c => c.Id).ToList();
            var loaded = PolyLineComponentStore.LoadComponents(database, layer.Type, new List<long> { ids[1], 999, ids[0] });

            Assert.Equal(new[] { ids[1], ids[0] }, loaded.Select(c => c.Id));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, loaded[1].PolyLine.SelectMany(p => new[] { p.Latitude, p.Longitude }));
            Assert.Equal(3, loaded[1].Style.LineWidth);
            Assert.Null(loaded[0].Style.LineWidth);
        }
    }
}

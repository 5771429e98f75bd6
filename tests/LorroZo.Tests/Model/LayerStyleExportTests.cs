using System.Linq;
using LorroZo.Core.Geo.Geometry;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class LayerStyleExportTests
    {
        [Fact]
        public void Component_styles_are_saved_under_each_component_id()
        {
            var database = TestWorkspace.Create();
            var ids = SqliteSeriesStore.InsertAndGetIds(database, 2);
            var first = new PointMapLayerComponent(new Point(1, 2), new LineStyle2 { LineWidth = 3 }) { Id = ids[0] };
            var second = new PointMapLayerComponent(new Point(3, 4), new LineStyle2 { LineWidth = 5 }) { Id = ids[1] };

            LayerStyleExport.SaveLayerStyles(database, new[] { first, second });
            var widths = SqliteSeriesStore.LoadSecondarySeries(database, ids).Select(s => LineStyle2.FromPairs(s.Item2).LineWidth).ToList();

            Assert.Equal(new int?[] { 3, 5 }, widths);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotSpatial.Topology;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using Xunit;
using Point = LorroZo.Core.Geo.Geometry.Point;

namespace LorroZo.Tests.Export
{
    [Collection("Shapefiles")]
    public class ShapefileTests
    {
        [Fact]
        public void Polyline_layer_is_written_with_its_lines_and_each_line_width()
        {
            var own = new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(50, -4), new Point(50.5, -3.5) }), new LineStyle2 { LineWidth = 5 });
            var inherited = new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(51, -2), new Point(51, -1), new Point(52, -1) }), new LineStyle2());
            var layer = new PolyLineMapLayer(new LineStyle2 { LineWidth = 3 }, "Lines", MapLayer.eProjectMapLayerType.PolyLine, false, new[] { own, inherited });
            var descriptor = new FeatureSetDescriptor();
            descriptor.SetFeatureType(FeatureType.Line);
            descriptor.SetFeatures(new List<LayerDataImporter>
            {
                new LayerAttributeColumn<int>("Line Width", new ConditionalValue<int>((f, tt) => tt.GetLineWidth().Value, (f, tt) => tt.GetLineWidth().HasValue)),
            });
            string name = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lines");

            new ShapefileExporter(layer, descriptor).WriteFile(name);

            var features = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(name + StringTable.Lookup(303946419));
            Assert.Equal(new[] { 5, 3 }, features.Select(f => System.Convert.ToInt32(f.Attributes["Line Width"])));
            Assert.Equal(new[] { -4, 50, -3.5, 50.5 }, features[0].Geometry.Coordinates.SelectMany(c => new[] { c.X, c.Y }));
            Assert.Equal(3, features[1].Geometry.NumPoints);
        }
    }
}

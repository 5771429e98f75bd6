using System.Collections.Generic;
using System.IO;
using LorroZo.Core.Geo.Geometry;
using LorroZo.FileHandling;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class MapLayerCsvExportTests
    {
        [Fact]
        public void Polygons_write_their_shell_then_numbered_holes_and_depth_bands_add_their_depths_in_the_chosen_units()
        {
            var shell = new PolyLine(new[] { new Point(51, -4), new Point(51, -3), new Point(50, -4) });
            var hole = new PolyLine(new[] { new Point(50.5, -3.5) });
            var layer = new PolygonMapLayer2(new LineStyle2(), "Bays", MapLayer.eProjectMapLayerType.Polygon, false, new[]
            {
                new PolygonMapLayerComponent(new Polygon(shell, new List<PolyLine> { hole }), new LineStyle2()),
                new Isobath(new Polygon(hole, new List<PolyLine>()), new LineStyle2(), 450, 600),
            });
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "bays.csv");

            CsvExporter.ExportMapLayers(new VectorLayerBase[] { layer }, new CSVExportOptions { DepthUnitsSetting = LorroZo.eDepthUnitsSetting.Metric }, file);

            Assert.Equal(new[]
            {
                ExportStrings.ExportHeadersLayers,
                "0,Bays,0,51,-4,0", "0,Bays,0,51,-3,0", "0,Bays,0,50,-4,0", "0,Bays,1,50.5,-3.5,0",
                "1,Bays,0,50.5,-3.5,0,4.5,6",
            }, File.ReadAllLines(file));
        }
    }
}

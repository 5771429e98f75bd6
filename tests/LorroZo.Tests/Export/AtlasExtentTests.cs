using System.IO;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using Xunit;

namespace LorroZo.Tests.Export
{
    // The chart atlas export is gated by the licence (ExportGuard.IsAT5Available); this starts behind that gate,
    // at the outline that bounds a raster filled in behind.
    // The shapefile tests run one at a time: side by side with this one, a shapefile read back now and then
    // finds its dBASE records out of step with its shapes.
    [Collection("Shapefiles")]
    public class AtlasExtentTests
    {
        [Fact]
        public void The_raster_outline_is_written_as_one_closed_polygon_around_the_extent()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "outline.shp");

            AtlasExporter.WriteExtentShapefile(file, new GeographicExtent(-4, 50, -3, 51));

            var outline = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(file).Single().Geometry;
            var bounds = outline.EnvelopeInternal;
            Assert.Equal((-4.0, -3.0, 50.0, 51.0), (bounds.MinX, bounds.MaxX, bounds.MinY, bounds.MaxY));
            Assert.Equal((5, 1.0), (outline.NumPoints, outline.Area));
        }
    }
}

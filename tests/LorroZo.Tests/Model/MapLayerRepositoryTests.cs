using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class MapLayerRepositoryTests
    {
        /// <summary>
        /// Stores a layer the way AddLayerWithComponents does, without its looked-up SQL: the layer
        /// row, its attribute series, the components and their link rows.
        /// </summary>
        internal static void Store<T>(SQLiteDatabase database, ComponentList<T> layer) where T : PolyLineMapLayerComponent
        {
            MapLayerRepository.AddLayer(database, layer);
            SqliteSeriesStore.InsertDetailRows(database, new[] { System.Tuple.Create(layer.AttributesId, layer.SerializationAttributes()) });
            PolyLineComponentStore.SaveComponents(database, layer.GetItems());
            foreach (var component in layer.GetItems())
                database.Insert(PolyLineMapLayerComponent.TableName, new Dictionary<string, string>
                {
                    { "parentId", layer.Id.ToString(CultureInfo.InvariantCulture) },
                    { "attributeId", component.Id.ToString(CultureInfo.InvariantCulture) },
                });
        }

        [Fact]
        public void Layers_are_read_back_with_their_components_and_filtered_by_id()
        {
            var database = TestWorkspace.Create();
            var lines = new PolyLineMapLayer(new LineStyle2 { LineWidth = 4 }, "Shore", MapLayer.eProjectMapLayerType.PolyLine, false,
                new[] { new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(1, 2), new Point(3, 4) }), new LineStyle2()) });
            var contours = new ContourLayer(new LineStyle2(), "Contours", MapLayer.eProjectMapLayerType.MajorContour, true,
                new[] { new Contour(new PolyLine(new[] { new Point(5, 6), new Point(7, 8) }), new LineStyle2(), 300f) }) { FontSize = 12 };
            var isobaths = new IsobathMapLayer(new LineStyle2(), "Bands", MapLayer.eProjectMapLayerType.Isobath, true);
            var polygons = new PolygonMapLayer2(new LineStyle2(), "Land", MapLayer.eProjectMapLayerType.LandArea, false);
            Store(database, lines);
            Store(database, contours);
            MapLayerRepository.AddLayer(database, isobaths);
            MapLayerRepository.AddLayer(database, polygons);

            var layers = MapLayerRepository.ReadLayers(database, new List<long> { lines.Id, contours.Id, isobaths.Id, polygons.Id }, null);
            layers.ForEach(layer => MapLayerRepository.LoadComponents(database, layer));

            Assert.Equal(new[] { "Shore", "Contours", "Bands", "Land" }, layers.Select(l => l.Name));
            var readLines = Assert.IsType<PolyLineMapLayer>(layers[0]);
            Assert.Equal(4, readLines.Attributes.LineWidth);
            Assert.Equal(2, Assert.Single(readLines.GetItems()).PolyLine.Count());
            var readContours = Assert.IsType<ContourLayer>(layers[1]);
            Assert.Equal(12, readContours.FontSize);
            Assert.Equal(300f, Assert.Single(readContours.GetItems()).Value);
            Assert.Empty(Assert.IsType<IsobathMapLayer>(layers[2]).GetItems());
            Assert.Empty(Assert.IsType<PolygonMapLayer2>(layers[3]).GetItems());

            Assert.Equal(new[] { contours.Id }, MapLayerRepository.ReadLayers(database, new List<long> { contours.Id }, null).Select(l => l.Id));
            Assert.Empty(MapLayerRepository.ReadLayers(database, new List<long> { 999 }, null));
        }
    }
}

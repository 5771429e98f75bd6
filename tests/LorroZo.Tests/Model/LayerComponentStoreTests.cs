using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class LayerComponentStoreTests
    {
        [Fact]
        public void Contours_are_saved_and_loaded_with_their_depth()
        {
            var database = TestWorkspace.Create();
            var contours = new List<Contour>
            {
                new Contour(new PolyLine(new[] { new Point(1, 2), new Point(3, 4) }), new LineStyle2 { LineWidth = 2 }, 450.5f),
            };

            PolyLineComponentStore.SaveComponents(database, contours);
            var loaded = PolyLineComponentStore.LoadComponents(database, MapLayer.eProjectMapLayerType.MajorContour, new List<long> { contours[0].Id });

            var contour = Assert.IsType<Contour>(Assert.Single(loaded));
            Assert.Equal(450.5f, contour.Value);
            Assert.Equal(2, contour.Style.LineWidth);
            Assert.Equal(2, contour.PolyLine.Count());
        }

        [Fact]
        public void Spot_depths_are_saved_and_loaded_with_their_place_and_depth()
        {
            var database = TestWorkspace.Create();
            var spot = new SpotDepthComponent(new Point(51.5, -1.25), new LineStyle2(), 730f);

            FeatureStore.SaveFeatures(database, new List<PointMapLayerComponent> { spot });
            var loaded = FeatureStore.LoadFeatures(database, MapLayer.eProjectMapLayerType.SpotDepths, new List<long> { spot.Id, 999 });

            var read = Assert.IsType<SpotDepthComponent>(Assert.Single(loaded));
            Assert.Equal(730f, read.GetDepth());
            Assert.Equal(new[] { 51.5, -1.25 }, new[] { read.GetPoint().Latitude, read.GetPoint().Longitude });
            Assert.Equal(spot.GetLocationId(), read.GetLocationId());
        }
    }
}

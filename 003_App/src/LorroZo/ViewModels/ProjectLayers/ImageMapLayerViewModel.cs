using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// A background image layer, optionally clipped to the polygons of the vector layer it refers
    /// to.
    /// </summary>
    public class ImageMapLayerViewModel : MapLayerViewModelBase
    {
        private readonly ImageMapLayer imageMapLayer;
        private PolygonMultiScaler multiScalePolygons;

        public ImageMapLayerViewModel(ImageMapLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, bool isGenerated)
            : base(mapLayer, layerManager, displayManager, isGenerated)
        {
            imageMapLayer = mapLayer;
        }

        public ImageMapLayer ImageMapLayer => imageMapLayer;

        public BackgroundImage BackgroundImage => imageMapLayer.Image;

        public bool ClipToLayer => imageMapLayer.ClipToLayer;

        public PolygonMultiScaler MultiScalePolygons => multiScalePolygons;

        /// <summary>
        /// Takes the polygon components of the given layer as the clip; other components are
        /// left out.
        /// </summary>
        public void SetClippingPolygons(VectorMapLayerViewModel layer)
        {
            var polygons = layer?.ViewModelComponents.Select(vm => vm.Component).OfType<PolygonMapLayerComponent>()
                .Select(c => c.Polygon).ToList();
            multiScalePolygons = polygons == null || polygons.Count == 0 ? null : new PolygonMultiScaler(polygons);
            OnPropertyChanged(nameof(MultiScalePolygons));
        }

        /// <summary>
        /// Finds the referenced layer in the display manager's list and clips to it.
        /// </summary>
        public void LocateClippingLayerViewModel()
        {
            var match = MapLayerViewModelDisplayManager?.MapLayerListItems
                .FirstOrDefault(item => item.MapLayerViewModel.MapLayer.Id == imageMapLayer.GetReferenceId());
            SetClippingPolygons(match?.MapLayerViewModel as VectorMapLayerViewModel);
        }
    }
}

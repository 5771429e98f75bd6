using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// The project's map boundaries (shorelines), edited on the project map.
    /// </summary>
    public class MapBoundaryMapLayerViewModel : MapLayerComponentsViewModel<MapBoundary>
    {
        public MapBoundaryMapLayerViewModel(MapBoundaryLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, Views.ProjectMapViewModel projectMapViewModel)
            : base(mapLayer, layerManager, displayManager, false)
        {
        }
    }
}

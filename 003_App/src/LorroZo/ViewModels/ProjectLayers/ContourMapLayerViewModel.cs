using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// The contour lines of a contour layer, as a vector layer.
    /// </summary>
    public class ContourMapLayerViewModel : MapLayerComponentsViewModel<Contour>
    {
        public ContourMapLayerViewModel(ContourLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, bool isGenerated)
            : base(mapLayer, layerManager, displayManager, isGenerated)
        {
        }
    }
}

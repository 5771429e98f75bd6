using System.Windows.Media;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// The depth bands of an isobath layer; each band is coloured from the layer's palette between
    /// its display depths, which the depth scale shows.
    /// </summary>
    public class IsobathVectorMapLayerViewModel : MapLayerComponentsViewModel<Isobath>
    {
        private readonly IsobathMapLayer isobathLayer;
        private readonly DepthScaleViewModel depthScaleViewModel = new DepthScaleViewModel();

        public IsobathVectorMapLayerViewModel(IsobathMapLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, bool isGenerated)
            : base(mapLayer, layerManager, displayManager, isGenerated)
        {
            isobathLayer = mapLayer;
            depthScaleViewModel.SetScale(mapLayer.MinDisplayDepth, mapLayer.MaxDisplayDepth, mapLayer.Units, mapLayer.SelectedPalette);
        }

        public eDepthUnitsSetting Units => isobathLayer.Units;

        public DepthScaleViewModel DepthScaleViewModel => depthScaleViewModel;

        public Brush BrushForDepth(double depthMm)
        {
            return isobathLayer.SelectedPalette?.BrushForDepth(depthMm, isobathLayer.MaxDisplayDepth, isobathLayer.MinDisplayDepth);
        }
    }
}

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// A depth raster drawn as shaded relief; its palette is the one the layer is linked to.
    /// </summary>
    public class ShadedReliefMapLayerViewModel : ContourLayerViewModel
    {
        private readonly ShadedReliefLayer shadedReliefLayer;

        public ShadedReliefMapLayerViewModel(ShadedReliefLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, bool isGenerated)
            : base(mapLayer, layerManager, displayManager, isGenerated)
        {
            shadedReliefLayer = mapLayer;
        }

        public ColorPalette PaletteViewModel => shadedReliefLayer.GetLinkedDataSource();
    }
}

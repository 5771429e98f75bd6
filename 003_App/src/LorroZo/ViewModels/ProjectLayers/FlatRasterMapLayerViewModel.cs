namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// A depth raster drawn flat in its palette colours.
    /// </summary>
    public class FlatRasterMapLayerViewModel : ContourLayerViewModel
    {
        public FlatRasterMapLayerViewModel(PolygonMapLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager)
            : base(mapLayer, layerManager, displayManager, mapLayer.IsGenerated)
        {
        }
    }
}

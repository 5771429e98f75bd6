using LorroZo.Core.Geo.Geometry;

/// <summary>
/// Shows one raster depth layer on the map as a single visual asset covering its extent.
/// </summary>
public sealed class ComponentExtentProvider : VisualAssetLayerBase
{
    private readonly ContourLayerViewModel rasterMapLayerViewModel;

    public ComponentExtentProvider(ContourLayerViewModel rasterMapLayerViewModel, bool forImageExport)
    {
        ExtentProvider = true;
        this.rasterMapLayerViewModel = rasterMapLayerViewModel;
        AddVisualAsset(new RasterMapLayerExportContext(rasterMapLayerViewModel, forImageExport));
    }

    public override GeographicExtent Extent => rasterMapLayerViewModel.Extent;
}

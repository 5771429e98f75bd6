using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.ProjectLayers;

/// <summary>
/// Shows one image layer on the map as a single visual asset covering the image's extent.
/// </summary>
public sealed class ImageLayerRenderer : VisualAssetLayerBase
{
    private readonly ImageMapLayerViewModel imageMapLayerViewModel;

    public ImageLayerRenderer(ImageMapLayerViewModel imageMapLayerViewModel, bool forImageExport)
    {
        ExtentProvider = true;
        this.imageMapLayerViewModel = imageMapLayerViewModel;
        AddVisualAsset(new ImageExportContext(imageMapLayerViewModel, forImageExport));
    }

    public override GeographicExtent Extent => imageMapLayerViewModel.Extent;
}

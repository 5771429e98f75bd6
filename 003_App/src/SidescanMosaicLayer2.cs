/*
 * Wraps a sidescan mosaic view model as a visual-asset layer: it registers one MosaicSegmentItem
 * built from that model and reports the model's extent, or null.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.Mosaic;

public sealed class SidescanMosaicLayer2 : VisualAssetLayerBase
{
    private readonly SidescanMosaicViewModel _viewModel;
    private readonly MosaicSegmentItem _visualAssetSidescanMosaic;

    public SidescanMosaicLayer2(SidescanMosaicViewModel viewModel)
    {
        _viewModel = viewModel;
        ExtentProvider = true;
        _visualAssetSidescanMosaic = new MosaicSegmentItem(viewModel);
        AddVisualAsset(VisualAssetSidescanMosaic);
    }

    public MosaicSegmentItem VisualAssetSidescanMosaic => _visualAssetSidescanMosaic;

    public override GeographicExtent Extent => _viewModel?.Extent;
}

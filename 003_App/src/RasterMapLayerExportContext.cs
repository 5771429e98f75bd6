/// <summary>
/// Pairs a contour layer view model with a flag saying whether the export is an image export, both
/// held in read-only fields and exposed as a selectable item.
/// </summary>
public sealed class RasterMapLayerExportContext : SelectableItem
{
    private readonly bool _forImageExport;
    private readonly ContourLayerViewModel _rasterMapLayerViewModel;

    public RasterMapLayerExportContext(ContourLayerViewModel rasterMapLayerViewModel, bool forImageExport)
    {
        _rasterMapLayerViewModel = rasterMapLayerViewModel;
        _forImageExport = forImageExport;
    }

    public bool ForImageExport => _forImageExport;

    public ContourLayerViewModel RasterMapLayerViewModel => _rasterMapLayerViewModel;
}

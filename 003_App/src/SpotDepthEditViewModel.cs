using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// The spot depth being edited in SpotDepthEditDialog: a copy of its place and its depth, which
/// the spot takes over only when the dialog is accepted. The depth is shown in display units.
/// </summary>
public sealed class SpotDepthEditViewModel : ViewModelBase
{
    private readonly Point point;
    private float editingDepthCm;

    public SpotDepthEditViewModel(SpotDepthComponent spotDepth)
    {
        point = spotDepth.GetPoint().Clone();
        editingDepthCm = spotDepth.GetDepth();
    }

    public Point Point => point;

    public float EditingDepthCm => editingDepthCm;

    public double EditingDepthInUnit
    {
        get { return DepthUnitConverter.FormatDepthValue(editingDepthCm, null); }
        set { editingDepthCm = (float)DepthUnitConverter.ToCentimetres(value, null); OnPropertyChanged(nameof(EditingDepthInUnit)); }
    }
}

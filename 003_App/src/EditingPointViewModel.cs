using Point = LorroZo.Core.Geo.Geometry.Point;

/// <summary>
/// The node of a polyline ring that is under the mouse or selected while the ring is edited.
/// </summary>
public sealed class EditingPointViewModel : SelectableItem
{
    private readonly PolyLineAsset2 polyLineNodeLayerViewModel;
    private readonly Point point;

    public EditingPointViewModel(PolyLineEditingLayer editingLayer, PolyLineAsset2 polyLineNodeLayerViewModel, Point point)
    {
        CanMouseOver = CanSelect = true;
        this.polyLineNodeLayerViewModel = polyLineNodeLayerViewModel;
        this.point = point;
    }

    public PolyLineAsset2 PolyLineNodeLayerViewModel => polyLineNodeLayerViewModel;

    public Point Point => point;
}

/*
 * Describes one vertex of a PolyLineAsset2's line as a selectable item. It holds the vertex, the
 * point one index before it and a mouse position, and lets callers raise VisualAssetChanged for
 * itself.
 */
using Point = LorroZo.Core.Geo.Geometry.Point;

public sealed class PolyLineNodeViewModel : SelectableItem
{
    private Point _node;
    private Point _nextNode;
    private Point _mousePosition;
    private PolyLineAsset2 _polyLineViewModel;

    public PolyLineNodeViewModel(PolyLineAsset2 polyLineViewModel, Point node, Point mousePosition)
    {
        PolyLineViewModel = polyLineViewModel;
        Node = node;
        // The point is looked up at the node's index minus one, so for the first vertex
        // PointAtIndex is asked for index -1.
        NextNode = polyLineViewModel.PolyLine.PointAtIndex(polyLineViewModel.PolyLine.IndexOfPoint(node) - 1);
        MousePosition = mousePosition;
    }

    public Point Node
    {
        get { return _node; }
        set { _node = value; }
    }

    public Point NextNode
    {
        get { return _nextNode; }
        set { _nextNode = value; }
    }

    public Point MousePosition
    {
        get { return _mousePosition; }
        set { _mousePosition = value; }
    }

    public PolyLineAsset2 PolyLineViewModel
    {
        get { return _polyLineViewModel; }
        set { _polyLineViewModel = value; }
    }

    public void RaiseVisualAssetChanged()
    {
        // Nothing happens when no handler is attached.
        VisualAssetChanged?.Invoke(this);
    }
}

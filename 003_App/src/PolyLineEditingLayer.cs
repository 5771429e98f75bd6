/*
 * Edits the vertices of one polygon, shell and holes, or one polyline. Each ring is wrapped in a
 * PolyLineAsset2 node layer. Without the mouse button held, a nearest-node marker follows the node
 * closest to the mouse. With it held, a drag of more than 20 screen units inserts a point after
 * the current anchor node, makes it the mouse-over editing point and passes it to the selection
 * manager. An editing point stands in for a node taken out of its node layer and puts it back on
 * returning to Normal. Changes are reported through the editing component's VisualAssetChanged.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.ProjectLayers;

public sealed class PolyLineEditingLayer : VisualAssetLayerBase
{
    private readonly VectorMapLayerViewModel _VectorMapLayer;
    private readonly AssetCollectionSet _AssetCollections;
    private readonly AssetSelectionManager _SelectionManager;

    /// <summary>
    /// One node layer per ring, shell first and then holes, or a single one for a polyline; it
    /// stays empty if the editing component is neither, and index 0 is the fallback ring in
    /// UpdateEditingPointValue.
    /// </summary>
    private List<PolyLineAsset2> _PolyLineNodeLayers;
    private EditingPointViewModel _MouseOverEditingPoint;
    private EditingPointViewModel _SelectedEditingPoint;
    private readonly ComponentViewModel _EditingLayer;
    private PolyLineAsset2 _PolyLineLayer;
    /// <summary>
    /// Screen position of the last drag insertion; MouseMove measures the drag distance from it.
    /// </summary>
    private System.Windows.Point lastMouse;
    /// <summary>
    /// At most one marker exists at a time; any earlier one is removed before a new editing point
    /// is created.
    /// </summary>
    private PolyLineNodeViewModel _NearestNode;

    public PolyLineEditingLayer(AssetCollectionSet assetCollections, VectorMapLayerViewModel plv,
        ComponentViewModel editingLayer, AssetSelectionManager selectionManager)
    {
        ExtentProvider = true;
        _AssetCollections = assetCollections;
        _VectorMapLayer = plv;
        _EditingLayer = editingLayer;
        _SelectionManager = selectionManager;
        CreatePolyLineNodeLayers();

        selectionManager.SelectAsset(null, false, true);
    }

    public override LorroZo.Core.Geo.Geometry.GeographicExtent Extent => _VectorMapLayer.Extent;

    private void CreatePolyLineNodeLayers()
    {
        _PolyLineNodeLayers = new List<PolyLineAsset2>();
        if (_EditingLayer is PolygonLayer)
        {
            _PolyLineNodeLayers.Add(new PolyLineAsset2(this,
                ((PolygonLayer)_EditingLayer).Polygon.Shell));
            foreach (PolyLine holePolyLine in ((PolygonLayer)_EditingLayer).Polygon.Holes)
            {
                _PolyLineNodeLayers.Add(new PolyLineAsset2(this, holePolyLine));
            }
        }
        else if (_EditingLayer is PolyLineAsset)
        {
            _PolyLineNodeLayers.Add(new PolyLineAsset2(this, ((PolyLineAsset)_EditingLayer).PolyLine));
        }

        foreach (PolyLineAsset2 plnlvm in _PolyLineNodeLayers)
        {
            AddVisualAsset(plnlvm);
        }
    }

    public void RaiseVisualAssetChanged()
    {
        // Nothing is raised when the component or its handler is null.
        _EditingLayer?.VisualAssetChanged?.Invoke(_EditingLayer);
    }


    public EditingPointViewModel MouseOverEditingPoint => _MouseOverEditingPoint;
    public EditingPointViewModel SelectedEditingPoint => _SelectedEditingPoint;

    public SelectableItem SetMouseOverPoint(PolyLineAsset2 vm, LorroZo.Core.Geo.Geometry.Point p)
    {
        // A null point returns null and leaves the layer unchanged.
        if (p == null)
        {
            return null;
        }

        if (_NearestNode != null)
        {
            RemoveVisual(_NearestNode);
            _NearestNode = null;
        }

        _MouseOverEditingPoint = new EditingPointViewModel(this, vm, p);
        _MouseOverEditingPoint.PropertyChanged += EditingPoint_PropertyChanged;
        // The most recent ring passed here is the one that EditingPoint_PropertyChanged puts nodes
        // back into, for both the mouse-over and the selected slot.
        _PolyLineLayer = vm;
        // The node is taken out of the ring's node layer while the editing point stands in for it;
        // it is put back when the point returns to Normal.
        vm.RemoveNode(p);
        AddVisualAsset(_MouseOverEditingPoint);
        // The new point is under the mouse, so it shows as hovered.
        _MouseOverEditingPoint.State = SelectableItem.SelectedState.MouseOver;
        return _MouseOverEditingPoint;
    }

    /// <summary>
    /// Selected moves the mouse-over point into the selected slot; Normal on either slot unhooks
    /// the point and restores its node to the ring it came from.
    /// </summary>
    private void EditingPoint_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Selected is checked before Normal for the mouse-over slot; changes to any other state,
        // such as MouseOver, are ignored.
        if (_MouseOverEditingPoint == sender && _MouseOverEditingPoint.State == SelectableItem.SelectedState.Selected)
        {
            _SelectedEditingPoint = _MouseOverEditingPoint;
            _MouseOverEditingPoint = null;
            return;
        }

        if (_MouseOverEditingPoint == sender && _MouseOverEditingPoint.State == SelectableItem.SelectedState.Normal)
        {
            // The handler is unhooked and the visual removed before the node goes back, so the
            // stale point gets no further handling.
            ResetEditingPoint(_MouseOverEditingPoint);

            _PolyLineLayer.AddNode(_MouseOverEditingPoint.Point);
            _MouseOverEditingPoint = null;
            return;
        }

        if (_SelectedEditingPoint == sender && _SelectedEditingPoint.State == SelectableItem.SelectedState.Normal)
        {
            ResetEditingPoint(_SelectedEditingPoint);

            _PolyLineLayer.AddNode(_SelectedEditingPoint.Point);
            _SelectedEditingPoint = null;
            return;
        }
    }

    /// <summary>
    /// Accepts null; otherwise detaches this layer's handler and removes the point's visual.
    /// </summary>
    private void ResetEditingPoint(EditingPointViewModel point)
    {
        if (point != null)
        {
            point.PropertyChanged -= EditingPoint_PropertyChanged;
            RemoveVisual(point);
        }
    }


    public void ClearMouseOverPoint()
    {
        if (_NearestNode != null)
        {
            RemoveVisual(_NearestNode);
            _NearestNode = null;
        }
    }


    public PolyLineNodeViewModel NearestNode => _NearestNode;

    public void MouseMove(System.Windows.Point screenLocation, LorroZo.Core.Geo.Geometry.Point p, bool isLeftMouseButtonDown,
        SelectableItem selectedEditingPoint)
    {

        if (isLeftMouseButtonDown)
        {
            // Euclidean distance in screen units from the last insertion: a move from (0, 0) to
            // (12, 16) is sqrt(144 + 256) = 20, which is not above 20, so nothing is inserted.
            if (Math.Sqrt((lastMouse.X - screenLocation.X) * (lastMouse.X - screenLocation.X) + (lastMouse.Y - screenLocation.Y) * (lastMouse.Y - screenLocation.Y)) > 20)
            {
                UpdateSelectedEditingPointValue(p);
                lastMouse = screenLocation;
            }
            // While the button is down, the nearest-node marker is left as it is.
            return;
        }
        LorroZo.Core.Geo.Geometry.Point StartPoint = null;
        PolyLineAsset2 polyLayer = null;
        // A selected editing point pins the anchor; otherwise the nearest node over all rings is
        // used.
        if (SelectedEditingPoint != null)
        {
            StartPoint = SelectedEditingPoint.Point;
            polyLayer = SelectedEditingPoint.PolyLineNodeLayerViewModel;
        }
        else
        {
            FindClosestPointAndLayer(p, out StartPoint, out polyLayer);

        }

        // No ring gave a point, for example when there are no node layers.
        if (StartPoint == null)
        {
            return;
        }

        // When the item under the mouse is an editing point, the marker is hidden rather than
        // moved.
        if (selectedEditingPoint is EditingPointViewModel)
        {
            if (_NearestNode != null)
            {
                RemoveVisual(_NearestNode);
                _NearestNode = null;
                return;
            }
        }
        else
        {
            if (_NearestNode != null)
            {
                // Reference comparison: the marker is retargeted only when the nearest node is a
                // different point object.
                if (!ReferenceEquals(_NearestNode.Node, StartPoint))
                {
                    _NearestNode.PolyLineViewModel = polyLayer;
                    _NearestNode.Node = StartPoint;

                    // The marker's NextNode is the point one index before the node, so a node at
                    // index 3 pairs with index 2.
                    _NearestNode.NextNode =
                        polyLayer.PolyLine.PointAtIndex(polyLayer.PolyLine.IndexOfPoint(StartPoint) - 1);
                }

                // The mouse position is refreshed on every move even when the node is unchanged,
                // and the marker is told to redraw.
                _NearestNode.MousePosition = p;
                _NearestNode.VisualAssetChanged?.Invoke(_NearestNode);
                return;
            }

            _NearestNode = new PolyLineNodeViewModel(polyLayer, StartPoint, p);
            AddVisualAsset(_NearestNode);
        }
    }
    public void UpdateSelectedEditingPointValue(LorroZo.Core.Geo.Geometry.Point p)
    {
        UpdateEditingPointValue(p);
    }

    public void DeleteEditingPoint()
    {
        // Without a selected point this does nothing.
        if (SelectedEditingPoint == null)
        {
            return;
        }
        // The point is removed from both the node layer and the polyline and is not put back,
        // unlike the Normal-state reset.
        SelectedEditingPoint.PolyLineNodeLayerViewModel.RemoveNode(SelectedEditingPoint.Point);
        SelectedEditingPoint.PolyLineNodeLayerViewModel.PolyLine.RemovePoint(SelectedEditingPoint.Point);
        ResetEditingPoint(SelectedEditingPoint);
        _SelectedEditingPoint = null;
        RaiseVisualAssetChanged();
    }
    private void UpdateEditingPointValue(LorroZo.Core.Geo.Geometry.Point p)

    {
        // The anchor is taken from the selected editing point, then from the nearest-node marker;
        // if neither exists, the first ring is used with a null anchor.
        LorroZo.Core.Geo.Geometry.Point startPoint = null;
        PolyLineAsset2 polyLayer = null;
        if (SelectedEditingPoint != null)
        {
            startPoint = SelectedEditingPoint.Point;
            polyLayer = SelectedEditingPoint.PolyLineNodeLayerViewModel;
        }
        else if (NearestNode != null)
        {
            startPoint = NearestNode.Node;
            polyLayer = NearestNode.PolyLineViewModel;
        }

        if (polyLayer == null && _PolyLineNodeLayers != null && _PolyLineNodeLayers.Count > 0)
        {
            polyLayer = _PolyLineNodeLayers[0];
        }

        if (polyLayer != null)
        {
            // SetMouseOverPoint then takes p's node back out of the node layer, so the new point
            // shows as an editing point.
            polyLayer.InsertPointAfter(startPoint, p);
            SetMouseOverPoint(polyLayer, p);
            _SelectionManager.SelectAsset(MouseOverEditingPoint, false, true);
            RaiseVisualAssetChanged();
        }
    }

    /// <summary>
    /// Scans every ring; the strict comparison keeps the first ring on ties. The result is always
    /// true, so callers detect no match by startPoint being null.
    /// </summary>
    private bool FindClosestPointAndLayer(LorroZo.Core.Geo.Geometry.Point p, out LorroZo.Core.Geo.Geometry.Point startPoint,
        out PolyLineAsset2 layer)
    {
        startPoint = null;
        layer = null;
        double minDistance = double.MaxValue;
        foreach (PolyLineAsset2 polyLayer in _PolyLineNodeLayers)
        {
            LorroZo.Core.Geo.Geometry.Point outP = null;
            double dist = polyLayer.FindNearestPoint(p, out outP);
            if (dist < minDistance)
            {
                minDistance = dist;
                startPoint = outP;
                layer = polyLayer;
            }
        }

        return true;
    }
}

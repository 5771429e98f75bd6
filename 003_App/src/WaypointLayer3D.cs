/*
 * Keeps the 3D scene's waypoint markers in step with the visible routes. A waypoint gets a MapItem
 * marker only if it lies inside the model extent and its marker has a nonzero original Z. Weak
 * listeners on the route collection and on each route's waypoints add markers, or fade them out,
 * as routes, waypoints and their values change. All markers are children of one ModelVisual3D
 * whose Z scale is the inverse of the scene's, and each marker's Z offset is recomputed when that
 * scale changes. One marker at a time can be in MouseOver status.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Views;

public sealed class WaypointLayer3D : ViewModelBase2
{
    private readonly DepthModelViewModel _viewModel3D;
    private AssetSelectionManager _selectionManager;
    private WaypointLayerViewModel _waypointViewModelManager;
    private ModelVisual3D _modelVisualWaypoints;
    /// <summary>
    /// Shown markers; each entry's Model3D is a child of ModelVisualWaypoints, and the two are
    /// added and removed together.
    /// </summary>
    private List<MapItem> _waypointItems;
    private ScaleTransform3D _waypointsTransform;
    /// <summary>
    /// Each listener is created once and shared by every route, so the same instance is passed on
    /// subscribe and unsubscribe.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> _mapItemPropertyListener;
    private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _routesListener;
    private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _waypointsListener;
    private readonly WeakEventListener<EventArgs> _waypointPropertyListener;
    private readonly WeakEventListener<ValueChangedEventArgs> _waypointValueListener;
    private MapItem _mouseOverWaypoint;
    private double _waypointScale = 1d;

    public WaypointLayer3D(DepthModelViewModel viewModel3D)
    {
        _waypointsListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(OnWaypointsCollectionChanged);
        _waypointPropertyListener = new WeakEventListener<EventArgs>(OnWaypointPropertyChanged);
        _waypointValueListener = new WeakEventListener<ValueChangedEventArgs>(OnWaypointValueChanged);
        _mapItemPropertyListener = new WeakEventListener<PropertyChangedEventArgs>(OnMapItemPropertyChanged);
        _viewModel3D = viewModel3D;
        viewModel3D.ZScaleTransform.Changed += OnZScaleChanged;
        // A scene Z scale of 3 gives the waypoint group 1/3; OnZScaleChanged repeats this formula.
        WaypointsTransform.ScaleZ = 1d / ViewModel3D.ZScaleTransform.ScaleZ;
        ModelVisualWaypoints.Transform = WaypointsTransform;
        _routesListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(OnRoutesCollectionChanged);
        // Routes added or removed later go through OnRoutesCollectionChanged; routes already
        // present are subscribed in the loop below.
        CollectionChangedEventManager.AddListener(WaypointViewModelManager.VisibleWaypointCollectionViewModels, _routesListener);
        foreach (WaypointsEditorViewModel route in WaypointViewModelManager.VisibleWaypointCollectionViewModels)
        {
            SubscribeRoute(route);
        }
    }

    public DepthModelViewModel ViewModel3D => _viewModel3D;

    public AssetSelectionManager SelectionManager
    {
        get
        {
            // Created on first use; the first access to WaypointViewModelManager, made in the
            // constructor, creates it.
            if (_selectionManager == null)
            {
                _selectionManager = new AssetSelectionManager();
            }
            return _selectionManager;
        }
    }

    public WaypointLayerViewModel WaypointViewModelManager
    {
        // Built on first access with this layer's selection manager.
        get { return _waypointViewModelManager ?? (_waypointViewModelManager = new WaypointLayerViewModel(null, 0, SelectionManager, false)); }
    }

    public ModelVisual3D ModelVisualWaypoints
    {
        get { return _modelVisualWaypoints ?? (_modelVisualWaypoints = new ModelVisual3D()); }
        set
        {
            _modelVisualWaypoints = value;
            OnPropertyChanged(StringTable.Lookup(303851393));
        }
    }

    public double WaypointScale
    {
        get { return _waypointScale; }
        set
        {
            _waypointScale = value;
            // The new scale is pushed to every marker shown now, before the change is announced.
            foreach (MapItem item in GetWaypointItems())
            {
                item.Scale = _waypointScale;
            }
            OnPropertyChanged(StringTable.Lookup(303851436));
        }
    }

    private List<MapItem> GetWaypointItems()
    {
        return _waypointItems ?? (_waypointItems = new List<MapItem>());
    }

    public ScaleTransform3D WaypointsTransform
    {
        get
        {
            if (_waypointsTransform == null)
            {
                _waypointsTransform = new ScaleTransform3D();
            }
            return _waypointsTransform;
        }
        set { _waypointsTransform = value; }
    }

    public MapItem MouseOverWaypoint
    {
        get { return _mouseOverWaypoint; }
        private set { _mouseOverWaypoint = value; }
    }

    public void RefreshWaypoints()
    {
        // Markers outside the depth grid extent are collected first, because removing from a List
        // while enumerating it throws InvalidOperationException.
        List<MapItem> outsideItems = new List<MapItem>();
        foreach (MapItem item in GetWaypointItems())
        {
            if (!_viewModel3D.Model.DepthGrid.Extent.Contains(item.Waypoint.Model.Latitude, item.Waypoint.Model.Longitude))
            {
                outsideItems.Add(item);
            }
        }
        foreach (MapItem item in outsideItems)
        {
            // Removal here is immediate, unlike the animated fade in RemoveWaypoint.
            ModelVisualWaypoints.Children.Remove(item.Model3D);
            GetWaypointItems().Remove(item);
        }
        // This method does not check HasDepthGridExtent, so the depth grid and its extent must
        // already exist.
        foreach (WaypointsEditorViewModel route in WaypointViewModelManager.VisibleWaypointCollectionViewModels)
        {
            foreach (WaypointViewModel waypoint in route.Waypoints)
            {
                // The reference check gives each waypoint view model at most one marker;
                // AddWaypoint may still decline it.
                if (_viewModel3D.Model.DepthGrid.Extent.Contains(waypoint.Model.Latitude, waypoint.Model.Longitude)
                    && GetWaypointItems().FirstOrDefault(i => ReferenceEquals(i.Waypoint, waypoint)) == null)
                {
                    AddWaypoint(waypoint);
                }
            }
        }
        foreach (MapItem item in GetWaypointItems())
        {
            item.Refresh();
        }
    }

    public void UpdateMouseOverWaypoint(ModelVisual3D visual)
    {
        // A null visual clears the hover state; a visual that belongs to no marker leaves the
        // current hover as it is.
        if (visual == null)
        {
            if (MouseOverWaypoint != null)
            {
                MouseOverWaypoint.SetStatus(MapItem.WaypointStatus.Normal);
                MouseOverWaypoint = null;
            }
            return;
        }
        foreach (MapItem item in GetWaypointItems())
        {
            if (item.ContainsVisual(visual))
            {
                // Hovering a different marker demotes the previous one first; hovering the same
                // marker changes nothing.
                if (MouseOverWaypoint != null && MouseOverWaypoint != item)
                {
                    MouseOverWaypoint.SetStatus(MapItem.WaypointStatus.Normal);
                    MouseOverWaypoint = null;
                }
                if (MouseOverWaypoint != item)
                {
                    item.SetStatus(MapItem.WaypointStatus.MouseOver);
                    MouseOverWaypoint = item;
                    return;
                }
            }
        }
    }

    private void OnZScaleChanged(object sender, EventArgs e)
    {
        WaypointsTransform.ScaleZ = 1d / ViewModel3D.ZScaleTransform.ScaleZ;
        foreach (MapItem item in GetWaypointItems())
        {
            // The offset is the difference between the scaled and unscaled height: an original Z
            // of 10 at scale 3 gives 10 * 3 - 10 = 20.
            item.ZScaleTranslateTransform.OffsetZ = item.OriginalZValue * ViewModel3D.ZScaleTransform.ScaleZ - item.OriginalZValue;
        }
    }

    private void OnWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Old items are handled before new ones, so a replace removes the old waypoint first;
        // added waypoints are checked only against ModelExtent in AddWaypoint.
        if (e.OldItems != null)
        {
            foreach (WaypointViewModel waypoint in e.OldItems)
            {
                RemoveWaypoint(waypoint);
            }
        }
        if (e.NewItems != null)
        {
            foreach (WaypointViewModel waypoint in e.NewItems)
            {
                AddWaypoint(waypoint);
            }
        }
    }

    private void OnRoutesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (WaypointsEditorViewModel route in e.OldItems)
            {
                UnsubscribeRoute(route);
            }
        }
        if (e.NewItems != null)
        {
            foreach (WaypointsEditorViewModel route in e.NewItems)
            {
                SubscribeRoute(route);
            }
        }
    }

    private void UnsubscribeRoute(WaypointsEditorViewModel route)
    {
        // Listeners are detached before the route's markers are faded out.
        CollectionChangedEventManager.RemoveListener(route.Waypoints, _waypointsListener);
        WeakPropertyChangedManager<WaypointViewModel>.Unsubscribe(route.Waypoints, _waypointPropertyListener);
        ObservableWeakEventManager<WaypointViewModel>.Unsubscribe(route.Waypoints, _waypointValueListener);
        foreach (WaypointViewModel waypoint in route.Waypoints)
        {
            RemoveWaypoint(waypoint);
        }
    }

    private void SubscribeRoute(WaypointsEditorViewModel route)
    {
        CollectionChangedEventManager.AddListener(route.Waypoints, _waypointsListener);
        WeakPropertyChangedManager<WaypointViewModel>.Subscribe(route.Waypoints, _waypointPropertyListener);
        ObservableWeakEventManager<WaypointViewModel>.Subscribe(route.Waypoints, _waypointValueListener);
        foreach (WaypointViewModel waypoint in route.Waypoints)
        {
            // With no depth grid extent nothing is shown, so a route can be subscribed before a
            // grid exists.
            if (HasDepthGridExtent() && _viewModel3D.Model.DepthGrid.Extent.Contains(waypoint.Model.Latitude, waypoint.Model.Longitude))
            {
                AddWaypoint(waypoint);
            }
        }
    }

    private bool HasDepthGridExtent()
    {
        return _viewModel3D != null && _viewModel3D.Model != null && _viewModel3D.Model.DepthGrid != null
            && _viewModel3D.Model.DepthGrid.Extent != null;
    }

    private void OnWaypointValueChanged(object sender, ValueChangedEventArgs e)
    {
        // For the looked-up property name, a waypoint inside the extent gets a marker if it has
        // none, and one outside is faded out.
        if (e.PropertyName == StringTable.Lookup(303904613))
        {
            WaypointViewModel waypoint = e.GetValue() as WaypointViewModel;
            if (waypoint != null && HasDepthGridExtent())
            {
                if (_viewModel3D.Model.DepthGrid.Extent.Contains(waypoint.Model.Latitude, waypoint.Model.Longitude))
                {
                    if (GetWaypointItems().FirstOrDefault(i => ReferenceEquals(i.Waypoint, waypoint)) == null)
                    {
                        AddWaypoint(waypoint);
                    }
                }
                else
                {
                    RemoveWaypoint(waypoint);
                }
            }
        }
    }

    private void OnMapItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == StringTable.Lookup(303851440))
        {
            MapItem item = sender as MapItem;
            // A marker whose original Z becomes 0 is faded out, matching AddWaypoint's rule that
            // zero-Z markers are never shown.
            if (item != null && item.OriginalZValue == 0d)
            {
                RemoveWaypoint(item.Waypoint);
            }
        }
    }

    private void AddWaypoint(WaypointViewModel waypoint)
    {
        // This method does not look for an existing marker; RefreshWaypoints and
        // OnWaypointValueChanged check before calling it.
        if (_viewModel3D.ModelExtent.Contains(waypoint.Model.Latitude, waypoint.Model.Longitude))
        {
            MapItem item = new MapItem(this, waypoint);
            // A marker with zero original Z is built and then discarded.
            if (item.OriginalZValue != 0d)
            {
                GetWaypointItems().Add(item);
                ModelVisualWaypoints.Children.Add(item.Model3D);
                item.Show();
                PropertyChangedEventManager.AddListener(item, _mapItemPropertyListener, string.Empty);
            }
        }
    }

    private void RemoveWaypoint(WaypointViewModel waypoint)
    {
        MapItem item = GetWaypointItems().FirstOrDefault(i => ReferenceEquals(i.Waypoint, waypoint));
        if (item != null)
        {
            PropertyChangedEventManager.AddListener(item, _mapItemPropertyListener, string.Empty);
            // One animation shrinks all three axes from the current WaypointScale to 0 over 0.1 s;
            // the marker leaves the list and the scene only when it completes, so until then
            // lookups still find it.
            DoubleAnimation fade = new DoubleAnimation(WaypointScale, 0d, new Duration(TimeSpan.FromSeconds(0.1)));
            fade.Completed += (s, e) => RemoveMapItem(item);
            item.ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleXProperty, fade);
            item.ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleYProperty, fade);
            item.ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleZProperty, fade);
        }
    }

    /// <summary>
    /// Runs on fade completion and removes the marker from both the scene and the list.
    /// </summary>
    private void RemoveMapItem(MapItem item)
    {
        ModelVisualWaypoints.Children.Remove(item.Model3D);
        GetWaypointItems().Remove(item);
    }

    private void OnWaypointPropertyChanged(object sender, EventArgs e)
    {
    }
}

/*
 * Map overlay that keeps one VisualAssetWaypoint for each waypoint in an editor view model's
 * Waypoints collection, updated through weak event listeners. The constructor subscribes to
 * selection-related changes on the shared waypoint collections instance, to one property of the
 * editor view model, and to change and item events from Waypoints. After that it creates visuals
 * for the waypoints already present. Added and removed items update visuals one at a time, while a
 * plain change event from Waypoints clears them all.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using Views;

internal sealed class WaypointOverlay : VisualAssetLayerBase
{
    #region Constructors
    public WaypointOverlay(WaypointsEditorViewModel viewModel)
    {
        WaypointViewModel = viewModel;

        m_selectionChangedListener = new WeakEventListener<PropertyChangedEventArgs>(OnSelectionChanged);
        // An empty property name registers for every property change; OnSelectionChanged then
        // picks out the two it needs.
        PropertyChangedEventManager.AddListener(WaypointCollectionsViewModel.Instance, m_selectionChangedListener, string.Empty);

        m_propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>((s, e) =>
        {
            // Only this one property is forwarded, as a change notification raised by the overlay
            // itself; all others are ignored.
            if (e.PropertyName == StringTable.Lookup(303955362))
            {
                OnPropertyChanged(StringTable.Lookup(303955362));
            }
        });
        PropertyChangedEventManager.AddListener(WaypointViewModel, m_propertyChangedListener, string.Empty);

        m_waypointsChangedListener = new WeakEventListener<EventArgs>(OnWaypointsChanged);
        WeakPropertyChangedManager<WaypointViewModel>.Subscribe(WaypointViewModel.Waypoints, m_waypointsChangedListener);

        m_waypointsCollectionChangedListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(OnWaypointsCollectionChanged);
        CollectionChangedEventManager.AddListener(WaypointViewModel.Waypoints, m_waypointsCollectionChangedListener);

        // Existing waypoints are added after the subscriptions, so later additions arrive through
        // OnWaypointsCollectionChanged.
        foreach (WaypointViewModel waypoint in WaypointViewModel.Waypoints) AddVisualAsset(new VisualAssetWaypoint(waypoint));
    }
    #endregion Constructors


    #region Properties
    public WaypointsEditorViewModel WaypointViewModel { get; private set; }
    public override GeographicExtent Extent => WaypointViewModel.Model.Extent;
    #endregion Properties

    private readonly WeakEventListener<PropertyChangedEventArgs> m_propertyChangedListener;

    private readonly WeakEventListener<EventArgs> m_waypointsChangedListener;

    private readonly WeakEventListener<NotifyCollectionChangedEventArgs> m_waypointsCollectionChangedListener;

    private readonly WeakEventListener<PropertyChangedEventArgs> m_selectionChangedListener;

    private void OnSelectionChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only two properties of the collections instance matter here; each passes every current
        // visual asset to OnVisualAssetCollectionAssetChanged.
        if (e.PropertyName == StringTable.Lookup(303883989) || e.PropertyName == StringTable.Lookup(303884007))
        {
            foreach (SelectableItem i in VisualAssets)
                OnVisualAssetCollectionAssetChanged(i);
        }
    }

    private void OnWaypointsChanged(object sender, EventArgs e)
    {
        // Removes every visual without rebuilding them; new visuals appear only when later
        // collection-change events report new items.
        VisualAssets.Clear();
    }

    private void OnWaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removals run before additions, so a Replace event swaps the old waypoint's visual for a
        // new one. A Reset event carries neither list and changes nothing here.
        if (e.OldItems != null)
        {
            foreach (var i in e.OldItems.Cast<WaypointViewModel>())
            {
                // Matches by reference to the visual's waypoint. Assets that are not waypoint
                // visuals give null and never match, and a waypoint with no visual is skipped.
                var visualAsset = VisualAssets.FirstOrDefault(p => (object)(p as VisualAssetWaypoint)?.Waypoint == i);
                if (visualAsset != null) RemoveVisual(visualAsset);
            }
        }

        if (e.NewItems != null)
        {
            foreach (var i in e.NewItems.Cast<WaypointViewModel>())
            {
                AddVisualAsset(new VisualAssetWaypoint(i));
            }
        }
    }
}

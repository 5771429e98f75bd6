/*
 * Tracks what is selected on the map: a single selection in SelectedAsset, plus a multi-selection
 * list that also mirrors the waypoints held by the attached WaypointLayerViewModel. Clicks come in
 * through SelectAsset and ToggleMultiSelect, and box selections come in through the extent
 * handlers into OnSelection. OnSelection rebuilds the list from the waypoint manager and from
 * every registered asset group. Changes go out through RaiseSelectionChanged, which fires
 * PropertyChanged and then the selection-changed handlers. Each item's State is kept in step with
 * whether it is in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using LorroZo.UserControls;
using LorroZo.Core.Geo.Geometry;

public sealed class AssetSelectionManager : System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Handlers added and removed through AddSelectionChanged and RemoveSelectionChanged, and
    /// invoked by RaiseSelectionChanged.
    /// </summary>
    private EventHandler<ItemSelectionArgs> e_AssetChanged;
    private WaypointLayerViewModel m_WaypointViewModelManager;
    private readonly SelectionState mr_MultiSelectionManager;
    /// <summary>
    /// Asset groups that OnSelection tests against a selection box. Callers fill it through
    /// GetAssetGroups.
    /// </summary>
    private readonly List<VisualAssetLayerBase> mr_UseMultiSelection;
    private List<SelectableItem> m_SelectedAssets;
    //-----------------------------------------------------------
    public AssetSelectionManager()
    {
        // SelectionState receives this manager, so it is built before the selection list exists.
        mr_MultiSelectionManager = new SelectionState(this);
        SetSelectedAssets(new List<SelectableItem>());
        mr_UseMultiSelection = new List<VisualAssetLayerBase>();
    }
    //-----------------------------------------------------------
    public void AddSelectionChanged(EventHandler<ItemSelectionArgs> a)
    {
        // Lock-free add: combine into a snapshot, then publish with CompareExchange only if the
        // field still holds that snapshot. If another thread swapped it meanwhile, retry, so
        // concurrent adds and removes never drop a handler.
        EventHandler<ItemSelectionArgs> eventHandler = e_AssetChanged;
        EventHandler<ItemSelectionArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<ItemSelectionArgs> value = (EventHandler<ItemSelectionArgs>)Delegate.Combine(eventHandler2, a);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref e_AssetChanged, value, eventHandler2);
        } while (eventHandler != eventHandler2);
    }
    public void RemoveSelectionChanged(EventHandler<ItemSelectionArgs> a)
    {
        // Same compare-and-retry loop as AddSelectionChanged, using Delegate.Remove.
        EventHandler<ItemSelectionArgs> eventHandler = e_AssetChanged;
        EventHandler<ItemSelectionArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<ItemSelectionArgs> value = (EventHandler<ItemSelectionArgs>)Delegate.Remove(eventHandler2, a);
            eventHandler = System.Threading.Interlocked.CompareExchange(ref e_AssetChanged, value, eventHandler2);
        } while (eventHandler != eventHandler2);
    }
    //-----------------------------------------------------------
    public WaypointLayerViewModel WaypointViewModelManager { get => m_WaypointViewModelManager; set => m_WaypointViewModelManager = value; }
    public SelectionState MultiSelectionManager => mr_MultiSelectionManager;
    public List<VisualAssetLayerBase> GetAssetGroups() => mr_UseMultiSelection;
    public SelectableItem SelectedAsset { get; private set; }
    public List<SelectableItem> GetSelectedAssets() => m_SelectedAssets;
    private void SetSelectedAssets(List<SelectableItem> assets) => m_SelectedAssets = assets;
    //-----------------------------------------------------------
    public void SelectAsset(SelectableItem item, bool toggle, bool notify)
    {
        // An empty or unselectable click drops both the multi-selection and the single selection,
        // and raises even when notify is false.
        if (item == null || !item.CanSelect)
        {
            ClearSelection();
            SelectedAsset?.SelectSegment(false);
            SelectedAsset = null;
            RaiseSelectionChanged();
            return;
        }

        // Toggling the item that is already the single selection deselects it. Without toggle this
        // falls through, and with an empty list the last else deselects it and selects it again.
        if (SelectedAsset == item && SelectedAsset != null)
        {
            if (toggle)
            {
                SelectedAsset = null;
                item.SelectSegment(false);
                RaiseSelectionChanged();
                return;
            }
        }
        // With a multi-selection active, toggle adds or removes the item. A plain click replaces
        // everything with the item as the single selection.
        if (GetSelectedAssets().Count > 0)
        {
            if (toggle)
            {
                ToggleMultiSelect(item);
            }
            else
            {
                ClearSelection();
                // SelectAsset assigns SelectedAsset only when SelectSegment(true) reports success.
                // Otherwise the single selection stays as it was, which here is null.
                if (item.SelectSegment(true)) { SelectedAsset = item; }
            }
        }
        else
        {
            if (SelectedAsset == null)
            {
                if (item.SelectSegment(true)) { SelectedAsset = item; }
            }
            else
            {
                // Promotes a single selection into a multi-selection. Example: A is selected, the
                // list is empty, A can multi-select, and B is toggled, so the list becomes [A, B]
                // and SelectedAsset becomes null.
                if (SelectedAsset.CanMultiSelect && toggle)
                {
                    ClearSelection();
                    ToggleMultiSelect(SelectedAsset);
                    ToggleMultiSelect(item);
                    SelectedAsset = null;
                }
                else
                {
                    SelectedAsset.SelectSegment(false);
                    if (item.SelectSegment(true)) { SelectedAsset = item; }
                }
            }
        }
        
        if (notify) RaiseSelectionChanged();
    }
    public void ToggleMultiSelect(SelectableItem provider)
    {
        // Waypoints are owned by the waypoint manager. After it toggles, every waypoint entry in
        // the list is replaced by its current MultiSelectedWaypoints, keeping the two in sync.
        if (WaypointViewModelManager != null && provider is VisualAssetWaypoint visualAssetWaypoint)
        {
            WaypointViewModelManager.ToggleMultiSelection(visualAssetWaypoint);
            GetSelectedAssets().RemoveAll(x => x is VisualAssetWaypoint);
            GetSelectedAssets().AddRange(WaypointViewModelManager.MultiSelectedWaypoints);
        }
        else
        {
            // Items that cannot multi-select are ignored. This method never raises the change
            // events, so callers must do that themselves.
            if (provider.CanMultiSelect)
            {
                if (GetSelectedAssets().Contains(provider))
                {
                    provider.State = SelectableItem.SelectedState.Normal;
                    GetSelectedAssets().Remove(provider);
                }
                else
                {
                    provider.State = SelectableItem.SelectedState.MultiSelected;
                    GetSelectedAssets().Add(provider);
                }
            }
        }
    }
    public void HandleExtentChanged(object sender, ExtentChangedEventArgs e)
    {
        OnSelection(e.extent);
    }
    public void HandleExtentSelected(object sender, ExtentChangedEventArgs e)
    {
        OnSelection(e.extent);
    }
    //-----------------------------------------------------------
    private void OnMultiSelectionPerManager(GeographicExtent bbox, IEnumerable<SelectableItem> assets)
    {
        foreach (SelectableItem data in assets)
        {
            // MultiSelect(bbox) decides whether the asset falls in the box. A hit marks and adds
            // it, and a miss resets it and removes it.
            if (data.MultiSelect(bbox))
            {
                data.State = SelectableItem.SelectedState.MultiSelected;
                GetSelectedAssets().Add(data);
            }
            else
            {
                data.State = SelectableItem.SelectedState.Normal;
                if (GetSelectedAssets().Contains(data))
                {
                    GetSelectedAssets().Remove(data);
                }
            }
        }
    }

    private void OnSelection(GeographicExtent bbox)
    {
        // Runs first, so that MultiSelectedWaypoints already reflects the new box when it is
        // copied into the list below.
        WaypointViewModelManager?.SelectWaypointsInExtent(bbox);

        // A null box only resets the states of the current members before the list is cleared.
        // Each group's assets are still passed the null box below.
        if (bbox is null)
        {
            foreach (SelectableItem data in GetSelectedAssets())
            {
                data.State = SelectableItem.SelectedState.Normal;
            }
        }

        if (SelectedAsset != null)
        {
            SelectedAsset.State = SelectableItem.SelectedState.Normal;
        }
        SelectedAsset = null;

        // The list is rebuilt from scratch: first the waypoint manager's selection, then each
        // group's hits.
        GetSelectedAssets().Clear();
        if (WaypointViewModelManager != null && WaypointViewModelManager.MultiSelectedWaypoints.Count > 0)
        {
            foreach (VisualAssetWaypoint visualAssetWaypoint in WaypointViewModelManager.MultiSelectedWaypoints)
            {
                GetSelectedAssets().Add(visualAssetWaypoint);
            }
        }
        foreach (VisualAssetLayerBase treeViewModel in GetAssetGroups())
        {
            OnMultiSelectionPerManager(bbox, treeViewModel.VisualAssets);
        }
        RaiseSelectionChanged();
    }
    //-----------------------------------------------------------
    public void ClearSelection()
    {
        // Resets State before clearing, because items removed from the list are no longer
        // reachable here. SelectedAsset is left untouched and nothing is raised.
        foreach (SelectableItem provider in GetSelectedAssets())
        {
            provider.State = SelectableItem.SelectedState.Normal;
        }
        GetSelectedAssets().Clear();

        WaypointViewModelManager?.ClearMultiSelection();
    }
    public void DeselectAssets(IEnumerable<SelectableItem> dataBaseAssets)
    {
        foreach (SelectableItem provider in dataBaseAssets)
        {
            // State is reset even for items that were never in the list. A matching single
            // selection is dropped too. Nothing is raised.
            provider.State = SelectableItem.SelectedState.Normal;
            if (GetSelectedAssets().Contains(provider))
            {
                GetSelectedAssets().Remove(provider);
            }
            if (SelectedAsset == provider)
            {
                SelectedAsset = null;
            }
        }
    }
    public void SelectAssets(IEnumerable<SelectableItem> dataBaseAssets)
    {
        // Materialised once, so that the count check and the loop do not enumerate the source
        // twice.
        IList<SelectableItem> providers = dataBaseAssets as IList<SelectableItem> ?? dataBaseAssets.ToList();
        if (providers.Count == 0)
        {
            return;
        }

        foreach (SelectableItem provider in providers)
        {
            // New items go through ToggleMultiSelect, which adds them. Members only get their
            // state reasserted, because toggling them would remove them.
            if (!GetSelectedAssets().Contains(provider))
            {
                ToggleMultiSelect(provider);
            }
            else
            {
                provider.State = SelectableItem.SelectedState.MultiSelected;
            }
        }
    }
    /// <summary>
    /// Each selection change is also told as a change of SelectedAsset.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void RaiseSelectionChanged()
    {
        // PropertyChanged fires before the handlers and is not skipped when no handler is
        // attached.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(SelectedAsset)));
        // Copied into a local, so that a concurrent remove between the null check and Invoke
        // cannot leave the call without a delegate.
        EventHandler<ItemSelectionArgs> handler = e_AssetChanged;
        if (handler == null)
        {
            return;
        }
        ItemSelectionArgs args = new ItemSelectionArgs { SelectedItem = SelectedAsset };
        // Receivers see the single selection and the multi-selection list together.
        args.SetItems(GetSelectedAssets());
        handler.Invoke(this, args);
    }
    public IEnumerable<Waypoint> GetSelectedWaypoints()
    {
        // Collects the models of multi-selected waypoints, then adds the single selection's model
        // if it is a waypoint and not already listed. Example: list [W1, W2] and SelectedAsset W3
        // gives [W1, W2, W3].
        List<Waypoint> waypoints = GetSelectedAssets().OfType<VisualAssetWaypoint>().Select(x => x.Waypoint.Model).ToList();
        if (SelectedAsset is VisualAssetWaypoint selectedWaypoint)
        {
            Waypoint wp_Selected = selectedWaypoint.Waypoint.Model;
            if (!waypoints.Contains(wp_Selected))
            {
                waypoints.Add(wp_Selected);
            }
        }
        return waypoints;
    }
}

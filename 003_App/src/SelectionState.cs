/*
 * Exposes yes/no facts about the current selection in an AssetSelectionManager, computed afresh
 * from the manager on each read. A weak listener on the manager's selection-changed event raises
 * PropertyChanged for three property names whenever the selection changes, so bound views read
 * them again. GetSelectedItems gathers the track and waypoint models behind the selection.
 */
using LorroZo.Models;
using LorroZo.UserControls;
using LorroZo.WeakEventListeners;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class SelectionState : ViewModelBase2 {
    private readonly AssetSelectionManager selectionManager;
    private readonly WeakEventListener<ItemSelectionArgs> selectionListener;

    public SelectionState(AssetSelectionManager manager) {
        selectionManager = manager;
        selectionListener = new WeakEventListener<ItemSelectionArgs>(new EventHandler<ItemSelectionArgs>((object sender, ItemSelectionArgs args) => {
            OnPropertyChanged(StringTable.Lookup(303867645));
            OnPropertyChanged(StringTable.Lookup(303867525));
            OnPropertyChanged(StringTable.Lookup(303867561));
        }));
        AssetSelectionChangedEventManager.AddListener(selectionManager, selectionListener);
    }

    private bool IsTypeSelected(Type assetType) {
        // Compares exact runtime types, so an instance of a subclass of assetType does not count.
        return System.Linq.Enumerable.Any<SelectableItem>(selectionManager.GetSelectedAssets(), item => item.GetType() == assetType);
    }

    public bool WaypointsSelected {
        get {
            // False both when the manager has no waypoint view-model manager and when no waypoints
            // are multi-selected.
            return selectionManager.WaypointViewModelManager != null && selectionManager.WaypointViewModelManager.MultiSelectedWaypoints.Count > 0;
        }
    }

    public bool TrackSelected {
        get {
            return IsTypeSelected(typeof(VisualAssetTrackAsset));
        }
    }

    public bool ImageSelected {
        get {
            return IsTypeSelected(typeof(VisualAssetBackgroundImage));
        }
    }

    public bool ProjectSelected {
        get {
            return IsTypeSelected(typeof(VisualAssetProjectAsset));
        }
    }

    public bool AssetsSelected {
        get {
            // True if waypoints are multi-selected or the manager reports any selected asset of
            // any type.
            return WaypointsSelected || CollectionHelper.HasItems<SelectableItem>(selectionManager.GetSelectedAssets());
        }
    }

    public List<NamedRecord> GetSelectedItems() {
        // Track models come first, one per selected track asset; OfType leaves out selected assets
        // of other types.
        List<NamedRecord> items = System.Linq.Enumerable.ToList<NamedRecord>(System.Linq.Enumerable.Cast<NamedRecord>(System.Linq.Enumerable.Select<VisualAssetTrackAsset, GPSDepthTrack>(System.Linq.Enumerable.OfType<VisualAssetTrackAsset>(selectionManager.GetSelectedAssets()), trackAsset => trackAsset.Track)));
        if (selectionManager.WaypointViewModelManager != null) {
            // Cast requires every multi-selected entry to be a VisualAssetWaypoint, and each one
            // contributes its Waypoint.Model after the tracks.
            items.AddRange(System.Linq.Enumerable.Select<VisualAssetWaypoint, Waypoint>(System.Linq.Enumerable.Cast<VisualAssetWaypoint>(selectionManager.WaypointViewModelManager.MultiSelectedWaypoints), waypointAsset => waypointAsset.Waypoint.Model));
        }
        return items;
    }
}

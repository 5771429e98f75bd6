/*
 * Keeps a map layer of waypoint overlays in step with the global list of waypoint folders, with
 * one overlay for each visible folder, and handles selection and context menus for the waypoints
 * drawn on it. The constructor hooks weak listeners to that global list and to each folder's
 * property changes. A Visible change, an added or removed folder, or a clear then reaches
 * AddWaypoints or RemoveWaypoints, which keep the asset set, the folder-to-overlay map and
 * VisibleWaypointCollectionViewModels together. Single selection is passed to the selection
 * manager, while multi-selection is a local list whose items get their State set here.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.UserControls;
using Views;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

public sealed class WaypointLayerViewModel : ViewModelBase2
{
    /// <summary>
    /// Maps each shown folder to the overlay added for it. Entries exist only when an asset set was
    /// given.
    /// </summary>
    Dictionary<WaypointsEditorViewModel, WaypointOverlay> DictAssets;

    List<VisualAssetWaypoint> multiSelectedWaypoints;

    AssetCollectionSet AssetManager;

    AssetSelectionManager selectionManager;

    WaypointViewModel selectedWaypoint;

    /// <summary>
    /// Layer position passed to the asset set for every overlay added.
    /// </summary>
    int zOrder;

    /// <summary>
    /// Copied onto each new overlay when it is created; overlays already added keep the value they
    /// got.
    /// </summary>
    bool _extentProvider;

    /// <summary>
    /// Every argument is optional. Without an asset set, folders are still tracked in
    /// VisibleWaypointCollectionViewModels, but no overlays are made.
    /// </summary>
    public WaypointLayerViewModel(AssetCollectionSet assetManager = null, int zOrder = 0, AssetSelectionManager selectionManger = null, bool extentProvider = false)
    {
        ExtentProvider = extentProvider;
        AssetManager = assetManager;
        this.zOrder = zOrder;
        selectionManager = selectionManger;

        VisibleWaypointCollectionViewModels = new ObservableCollection<WaypointsEditorViewModel>();

        // The listeners are kept in fields because the weak event managers do not keep them alive
        // on their own.
        WaypointPropertyChangedWeakWeakEvenHander = new WeakEventListener<PropertyChangedEventArgs>(waypointVm_PropertyChanged);
        // Replace changes carry both lists, so old folders are unhooked before new ones are
        // hooked.
        CollectionChangedWeakWeakEvenHander = new WeakEventListener<NotifyCollectionChangedEventArgs>((y, x) =>
        {
            if (x.OldItems != null)
            {
                foreach (WaypointsEditorViewModel item in x.OldItems)
                {
                    StopListenToWaypointCollection(item);
                }
            }
            if (x.NewItems != null)
            {
                foreach (WaypointsEditorViewModel item in x.NewItems)
                {
                    StartListenToWaypointCollection(item);
                }
            }
        });
        WaypointSetClearedWeakWeakEvenHander = new WeakEventListener<EventArgs>(WaypointCollectionViewModels_CollectionCleared);


        // The map must exist before the loop below, because hooking a visible folder adds its
        // overlay to it.
        DictAssets = new Dictionary<WaypointsEditorViewModel, WaypointOverlay>();

        // Folders already present are hooked here; folders added later arrive through the
        // collection-changed listener registered next.
        foreach (var wvm in WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels)
        {
            StartListenToWaypointCollection(wvm);
        }

        CollectionChangedEventManager.AddListener(WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels, CollectionChangedWeakWeakEvenHander);
        WeakPropertyChangedManager<WaypointsEditorViewModel>.Subscribe(WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels, WaypointSetClearedWeakWeakEvenHander);
    }


    public static UndoRedoManager GetUndoManager()
    {
        return WaypointCollectionsViewModel.Instance.GlobalUndoManager;
    }


    Dictionary<WaypointsEditorViewModel, WaypointOverlay> Assets
    {
        get { return DictAssets; }

    }

    public AssetSelectionManager SelectionManager
    {
        get
        {
            return selectionManager;
        }
    }

    public int ZOrder
    {
        get { return zOrder; }

    }

    public bool ExtentProvider
    {
        get { return _extentProvider; }
        set
        {
            _extentProvider = value;
        }
    }

    public ObservableCollection<WaypointsEditorViewModel> VisibleWaypointCollectionViewModels { get;  }



    WeakEventListener<PropertyChangedEventArgs> WaypointPropertyChangedWeakWeakEvenHander;
    WeakEventListener<NotifyCollectionChangedEventArgs> CollectionChangedWeakWeakEvenHander;
    WeakEventListener<EventArgs> WaypointSetClearedWeakWeakEvenHander;



    /// <summary>
    /// The listener is registered with an empty name, so it hears every property; only Visible is
    /// acted on here.
    /// </summary>
    private void waypointVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == AppConstants.PNVisible)
        {
            var vm = sender as WaypointsEditorViewModel;

            if (vm.Visible)
            {
                AddWaypoints(vm);
            }
            else
            {
                RemoveWaypoints(vm);
            }
        }
    }

    private void StopListenToWaypointCollection(WaypointsEditorViewModel waypoints)
    {
        // Unhooking a folder also drops its overlay, but only when the folder is visible, since a
        // hidden folder has none.
        PropertyChangedEventManager.RemoveListener((INotifyPropertyChanged)waypoints, WaypointPropertyChangedWeakWeakEvenHander,string.Empty);

        if (waypoints.Visible)
        {
            RemoveWaypoints(waypoints);
        }
    }

    private void StartListenToWaypointCollection(WaypointsEditorViewModel waypointVm)
    {
        PropertyChangedEventManager.AddListener((INotifyPropertyChanged)waypointVm, WaypointPropertyChangedWeakWeakEvenHander, string.Empty);

        if (waypointVm.Visible)
        {
            AddWaypoints(waypointVm);
        }
    }

    /// <summary>
    /// Runs when the global list is cleared. Unlike a normal removal, it drops every overlay and
    /// every property listener at once.
    /// </summary>
    private void WaypointCollectionViewModels_CollectionCleared(object sender, EventArgs e)
    {
        foreach (var pair in Assets)
        {
            AssetManager.Remove(pair.Value);
            PropertyChangedEventManager.RemoveListener((INotifyPropertyChanged)pair.Key, WaypointPropertyChangedWeakWeakEvenHander, string.Empty);

        }
        Assets.Clear();
        // Removed one at a time, as a reset names no old folders for the 3-D layer to drop.
        foreach (var vm in VisibleWaypointCollectionViewModels.ToList())
        {
            VisibleWaypointCollectionViewModels.Remove(vm);
        }
    }

    /// <summary>
    /// The overlay is keyed by folder, so RemoveWaypoints can find it later. The Contains check
    /// keeps the visible list free of duplicates.
    /// </summary>
    private void AddWaypoints(WaypointsEditorViewModel waypoints)
    {
        if (AssetManager != null)
        {
            var wlayer = new WaypointOverlay(waypoints) { ExtentProvider = this.ExtentProvider };
            AssetManager.Add(ZOrder, wlayer);
            Assets[waypoints] = wlayer;
        }
        if (!VisibleWaypointCollectionViewModels.Contains(waypoints))
        {
            VisibleWaypointCollectionViewModels.Add(waypoints);
        }
    }

    private void RemoveWaypoints(WaypointsEditorViewModel waypoints)
    {
        // Both steps check first, so removing a folder that was never shown does nothing.
        if (this.AssetManager != null && Assets.ContainsKey(waypoints))
        {
            AssetManager.Remove(Assets[waypoints]);
            Assets.Remove(waypoints);
        }

        if (VisibleWaypointCollectionViewModels.Contains(waypoints))
        {
            VisibleWaypointCollectionViewModels.Remove(waypoints);
        }
    }


        /// <summary>
        /// Created on first read, so callers never get null.
        /// </summary>
        public List<VisualAssetWaypoint> MultiSelectedWaypoints
        {
            get
            {
                return multiSelectedWaypoints ??
                   (multiSelectedWaypoints = new List<VisualAssetWaypoint>());

            }
        }



    /// <summary>
    /// Builds the Move and Copy submenus for the given waypoints; an empty list gives no items.
    /// Each submenu starts with a New Waypoint Folder entry whose target is null, followed by one
    /// entry for each folder in the workspace, shown with a push-pin icon in that folder's colour.
    /// The last WaypointCopyCommand argument is true for move and false for copy.
    /// </summary>
    public static IEnumerable<object> CreateWaypointMenuItems(List<Waypoint> wpts)
    {

        List<object> list = new List<object>();

        if (wpts.Count > 0)
        {

            MenuItem moveWaypointTo = new MenuItem()
            {
                Header = "Move Waypoint(s) to...",
                Icon = new Image() { Source = new BitmapImage(new Uri(@"/Resources/Images/geometry_ms.ico", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 }
            };

            moveWaypointTo.Items.Add(new MenuItem
            {
                Header = "New Waypoint Folder",
                Command = new WaypointCopyCommand(wpts, null, true),
                Icon = new Image() { Source = new BitmapImage(new Uri(@"/Resources/Images/Workbook_add.ico", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 },
            });

            foreach (WaypointCollection col in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
            {
                moveWaypointTo.Items.Add(new MenuItem { Header = col.Name, Command = new WaypointCopyCommand(wpts, col, true), Icon = new Image() { Source = WaypointIconCache.FindSymbolImage(col.ColourID, WaypointSymbol.eWaypointSymbolId.PushPin).GetStandardIcon(), Height = 16, Width = 16 } });
            }

            list.Add(moveWaypointTo);


            MenuItem copyWaypointTo = new MenuItem()
            {
                Header = "Copy Waypoint(s) to...",
                Icon = new Image() { Source = new BitmapImage(new Uri(@"/Resources/Images/copy_ms.ico", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 }
            };

            copyWaypointTo.Items.Add(new MenuItem
            {
                Header = "New Waypoint Folder",
                Command = new WaypointCopyCommand(wpts, null, false),
                Icon = new Image() { Source = new BitmapImage(new Uri(@"/Resources/Images/Workbook_add.ico", UriKind.RelativeOrAbsolute)), Height = 16, Width = 16 },
            });

            foreach (WaypointCollection col in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
            {
                copyWaypointTo.Items.Add(new MenuItem { Header = col.Name, Command = new WaypointCopyCommand(wpts, col, false), Icon = new Image() { Source = WaypointIconCache.FindSymbolImage(col.ColourID, WaypointSymbol.eWaypointSymbolId.PushPin).GetStandardIcon(), Height = 16, Width = 16 } });
            }

            list.Add(copyWaypointTo);
        }

        return list;
    }

    

    public WaypointViewModel SelectedWaypoint
    {
        get
        {
            return selectedWaypoint;
        }
        set
        {
            var waypoint = value;

            // Setting the same value returns early, so there is no selection call and no change
            // notice.
            if (selectedWaypoint== waypoint)
            {
                return;
            }

            selectedWaypoint = waypoint;

            if (selectedWaypoint != null)
            {
                // Searches the overlays for the drawn asset of this waypoint. If its folder is
                // hidden, no asset exists and the manager's selection is left as it was, though
                // the property still changes.
                var vmw = Assets.SelectMany(x => x.Value.VisualAssets).FirstOrDefault(x => x is VisualAssetWaypoint && ((VisualAssetWaypoint)x).Waypoint == waypoint);
                if (vmw != null)
                {
                    SelectionManager?.SelectAsset(vmw,false,true);
                }

            }
            else
            {
                // A null waypoint clears the manager's selection.
                SelectionManager?.SelectAsset(null, false, true);
            }

            OnPropertyChanged(AppConstants.PNSelectedWaypoint);
        }
    }

    public void DeleteWaypoints(IEnumerable<Waypoint> items)
    {
        // An array argument is used as it is; any other sequence is copied once. Null input gives
        // null, and nothing is deleted.
        var items1 = items as Waypoint[] ?? items?.ToArray();

        if (items1 != null && CollectionHelper.HasItems(items1))
        {
            // The deletion runs as one step on the shared global undo manager, so it can be
            // undone.
            GetUndoManager().Execute(new WaypointCollectionSync(items1));
        }
    }

    public void ClearMultiSelection()
    {
        // Each item's visual state is reset before the list is emptied, so no asset stays drawn as
        // selected.
        foreach (var waypoint in MultiSelectedWaypoints)
        {
            waypoint.State = SelectableItem.SelectedState.Normal;
        }
        MultiSelectedWaypoints.Clear();

    }

    /// <summary>
    /// A second call with the same asset undoes the first, setting it back to Normal and removing
    /// it from the list.
    /// </summary>
    public void ToggleMultiSelection(VisualAssetWaypoint waypoint)
    {
        if (this.MultiSelectedWaypoints.Contains(waypoint))
        {
            waypoint.State = SelectableItem.SelectedState.Normal;
            this.MultiSelectedWaypoints.Remove(waypoint);
        }
        else
        {
            waypoint.State = SelectableItem.SelectedState.MultiSelected;
            this.MultiSelectedWaypoints.Add(waypoint);
        }

    }

    /// <summary>
    /// A null boundary clears the multi-selection. Otherwise the list is rebuilt from the waypoint
    /// assets of every overlay: those inside the extent become MultiSelected and the rest become
    /// Normal.
    /// </summary>
    public void SelectWaypointsInExtent(GeographicExtent boundary)
    {
        if (boundary == null)
        {
            foreach (var waypoint in MultiSelectedWaypoints)
            {
                waypoint.State = SelectableItem.SelectedState.Normal;
            }
            MultiSelectedWaypoints.Clear();
        }
        else
        {
            // The list is emptied before the scan. Assets that were selected but now lie outside
            // are reset by the else branch, because every asset is visited.
            MultiSelectedWaypoints.Clear();
            // Cast expects every visual asset of an overlay to be a VisualAssetWaypoint; any other
            // type throws InvalidCastException.
            foreach (var waypoint in Assets.SelectMany(v => v.Value.VisualAssets.Cast<VisualAssetWaypoint>(), (x, w) => w))
            {
                if (boundary.Contains(waypoint.Waypoint.Model.Latitude, waypoint.Waypoint.Model.Longitude))
                {
                    if (!this.MultiSelectedWaypoints.Contains(waypoint))
                    {
                        waypoint.State = SelectableItem.SelectedState.MultiSelected;
                        this.MultiSelectedWaypoints.Add(waypoint);
                    }
                }
                else
                {
                    waypoint.State = SelectableItem.SelectedState.Normal;
                }
            }
        }


    }

    /// <summary>
    /// Opens a modal dialog filled in with the given position and the current time, with height
    /// stored as Depth_cm. The new waypoint goes to the active folder's model, or to null when no
    /// folder is active.
    /// </summary>
    public void ShowNewWaypointDialog(double lat, double lon, double height)
    {
        var window = new WaypointDialogWindow();
        var viewModel = new WaypointDeleteDialog(new Waypoint(0L, null)
        {
            Latitude = lat,
            Longitude = lon,
            Name = string.Empty,
            Time = DateTime.Now,
            Depth_cm = height,
            WaypointCollection = WaypointCollectionsViewModel.Instance.ActiveWaypointSet?.Model
        })
        {
            Title = "Add Waypoint"
        };
        window.DataContext = viewModel;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // Owning the dialog by the main window lets CenterOwner centre it there. ShowDialog blocks
        // until the dialog closes.
        window.Owner = Application.Current.MainWindow;
        window.ShowDialog();
    }

    public void OnNewWaypointRequested(object sender, DepthRangeEventArgs e)
    {
        // The event's StartValue is used as latitude and EndValue as longitude, with height 0.
        ShowNewWaypointDialog(e.StartValue, e.EndValue, 0);
    }




}

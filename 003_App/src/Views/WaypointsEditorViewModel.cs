/*
 * Mirrors a waypoint collection model as an observable list of per-waypoint view models. The list
 * is kept in step with the model's add, remove and clear notifications through weak listeners that
 * the constructor sets up. When a layer view model is given, this view model follows that layer's
 * selection manager, so a waypoint picked on the map becomes SelectedWaypoint here, and it pushes
 * its own SelectedWaypoint back to the layer. Model property changes and a GlobalEventHub signal
 * are passed on as property change notifications for bindings. Deletions run through the layer's
 * undo manager, and context menus and commands are built anew on each read.
 */
using LorroZo.Models;
using LorroZo.Core.Geo.Geometry;
namespace Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using LorroZo.UserControls;
    using LorroZo.ViewModels;
    using LorroZo.WeakEventListeners;

    /// <summary>
    /// ViewModel for the Waypoint Collection Model - handles observable collection of waypoints.
    /// </summary>
    public sealed class WaypointsEditorViewModel : ViewModelBase, IDisplayable
    {
        /// <summary>
        /// The icon to use for the lock button in locked mode 
        /// </summary>
        public static ImageSource LockedImage = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/LockImg_State1.png"));

        /// <summary>
        /// The icon to use for the lock button in unlocked mode
        /// </summary>
        public static ImageSource UnlockedImage = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/LockImg_State2.png"));

        // Weak events for appropriate binding
        private readonly WeakEventListener<PropertyChangedEventArgs> _propertyChangedEventArgsWeakEventHandler;
        /// <summary>
        /// These listeners are kept in fields so they stay reachable for as long as this view model
        /// does, because the weak event managers do not keep them alive.
        /// </summary>
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _collectionChangedWeakEventHandler;
        private readonly WeakEventListener<EventArgs> _collectionClearedWeakEventHandler;
        private readonly WeakEventListener<EventArgs> _mediaChangedWeakEventHandler;
        /// <summary>
        /// Created only when a selection manager exists; otherwise it stays null and no selection
        /// listener is registered.
        /// </summary>
        private readonly WeakEventListener<ItemSelectionArgs> _selectedAssetChangedWeakEventHandler;

        /// <summary>
        /// Null when the constructor received no waypointManager, and every use of it is guarded by
        /// that check.
        /// </summary>
        private AssetSelectionManager _selectionManager;
        private WaypointLayerViewModel _waypointManager;
        /// <summary>
        /// Null until SelectedWaypoints is assigned; ContextMenu and DeleteSelectedWaypoint both
        /// check for null and for an empty list.
        /// </summary>
        private List<WaypointViewModel> _selectedWaypoints;

        private WaypointViewModel _selectedWaypoint;
        private bool _lockWaypoints = true;
        /// <summary>
        /// Built lazily on the first read of WaypointColors and reused after that.
        /// </summary>
        private List<int> _waypointColors;

        /// <summary>
        /// Created lazily by the Waypoints getter, so code should read it through that property.
        /// </summary>
        private NotifyingCollection<WaypointViewModel> _waypoints;
        private WaypointCollection _wpCollection;
        private IVisualProvider _visualProvider;
        /// <summary>
        /// The two export settings are only stored; their setters raise no change notification.
        /// </summary>
        private bool _forImageExport = false;
        private int _labelSizeForImageExport = 0;

        private ChartScaleClass _pinSize;
        private bool _showLabels;
        private bool _visible = true;

        /// <summary>
        /// Listeners go through weak event managers, so the model, selection manager and media
        /// registry do not keep this view model alive. The waypoint sets panel passes no
        /// waypointManager (null); then there is no selection to follow.
        /// </summary>
        public WaypointsEditorViewModel(WaypointCollection model, WaypointLayerViewModel waypointManager)
        {
            // Model must be assigned first, because every subscription below attaches to Model or
            // Model.Waypoints.
            this.Model = model;
            // The null-conditional operator leaves the selection manager null when the constructor
            // is called without a layer.
            this._selectionManager = waypointManager?.SelectionManager;
            this._waypointManager = waypointManager;

            this._propertyChangedEventArgsWeakEventHandler = new WeakEventListener<PropertyChangedEventArgs>(this.OnPropertyChanged);
            // With an empty property name, the WPF PropertyChangedEventManager delivers every
            // property change of the model, and OnPropertyChanged then filters them by name.
            PropertyChangedEventManager.AddListener(this.Model, this._propertyChangedEventArgsWeakEventHandler, string.Empty);

            this._collectionChangedWeakEventHandler = new WeakEventListener<NotifyCollectionChangedEventArgs>(this.OnWaypointsChanged);
            CollectionChangedEventManager.AddListener(Model.Waypoints, this._collectionChangedWeakEventHandler);

            this._collectionClearedWeakEventHandler = new WeakEventListener<EventArgs>(this.OnWaypointsCleared);
            // Clears arrive on this separate channel and are handled by OnWaypointsCleared, which
            // empties the view model list.
            WeakPropertyChangedManager<Waypoint>.Subscribe(this.Model.Waypoints, this._collectionClearedWeakEventHandler);

            if (this._selectionManager != null)
            {
                this._selectedAssetChangedWeakEventHandler = new WeakEventListener<ItemSelectionArgs>(
                    (sender, e) =>
                        {
                            // The selection manager raises this event for every selection change.
                            {
                                // Only a selected waypoint asset is handled here; a null selection
                                // or any other asset type leaves SelectedWaypoint as it is.
                                var asset = this._selectionManager.SelectedAsset as VisualAssetWaypoint;
                                if (asset != null)
                                {
                                    // If no entry in this set's Waypoints matches the selected
                                    // asset's waypoint, nothing changes, so a selection that
                                    // belongs to another set is ignored.
                                    var matcahed = this.Waypoints.FirstOrDefault(x => x == ((this._selectionManager.SelectedAsset as VisualAssetWaypoint).Waypoint));
                                    if (matcahed != null)
                                    {
                                        // Assigning through the property also forwards the
                                        // selection to the layer view model and raises the change
                                        // notifications.
                                        this.SelectedWaypoint = matcahed;
                                    }
                                }
                            }
                        });

                AssetSelectionChangedEventManager.AddListener(this._selectionManager, this._selectedAssetChangedWeakEventHandler);
            }

            // Builds a view model for each waypoint already in the model; waypoints added later
            // arrive through OnWaypointsChanged.
            this.PopulateWaypointObservableCollection();

            // When the hub fires, bindings are told to re-read the waypoint list, both selections
            // and the extent.
            this._mediaChangedWeakEventHandler =
                new WeakEventListener<EventArgs>(
                    (s, e) =>
                        {
                            this.OnPropertyChanged("Waypoints");
                            this.OnPropertyChanged("SelectedWaypoints");
                            this.OnPropertyChanged("SelectedWaypoint");
                            this.OnPropertyChanged("Extent");
                        });

            GlobalEventHub.Register2(this._mediaChangedWeakEventHandler);
        }

        /// <summary>
        /// Gets the model of the View-model.
        /// </summary>
        public WaypointCollection Model
        {
            // Replacing the model here does not move the listeners set up in the constructor; they
            // stay attached to the collection passed in there.
            get { return _wpCollection; }
            set { this._wpCollection = value; }
        }

        public IVisualProvider VisualProvider { get { return _visualProvider; } set { _visualProvider = value; } }

        #region Selection

        /// <summary>
        /// Holds the multi-selection used by ContextMenu and DeleteSelectedWaypointsCommand. The
        /// setter also raises Model, so bindings on the model re-read as well.
        /// </summary>
        public List<WaypointViewModel> SelectedWaypoints
        {
            get
            {
                return this._selectedWaypoints;
            }

            set
            {
                this._selectedWaypoints = value;
                this.OnPropertyChanged("SelectedWaypoints");
                this.OnPropertyChanged("Model");
            }
        }

        public WaypointViewModel SelectedWaypoint
        {
            get
            {
                return this._selectedWaypoint;
            }

            set
            {
                // The equality check skips redundant notifications and stops the same value from
                // being pushed to the layer again.
                if (value != this._selectedWaypoint)
                {
                    this._selectedWaypoint = value;

                    // Without a layer (the waypoint sets panel), the selection stays local to this
                    // view model.
                    if (this._waypointManager != null) this._waypointManager.SelectedWaypoint = this._selectedWaypoint;
                    this.OnPropertyChanged("SelectedWaypoint");
                    this.OnPropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Deletes the selected waypoint/s
        /// </summary>
        private void DeleteSelectedWaypoint()
        {
            // A null or empty multi-selection does nothing, so no undo action is queued.
            if (this.SelectedWaypoints != null && this.SelectedWaypoints.Count > 0)
            {
                this.DeleteWaypoints(this.SelectedWaypoints);
            }
        }

        /// <summary>
        /// Gets/sets the command for deleting selected waypoint.
        /// </summary>
        public ICommand DeleteSelectedWaypointsCommand
        {
            get
            {
                // A new command object is built on every read of this property.
                return new RelayCommand((c) =>
                {
                    this.DeleteSelectedWaypoint();
                });
            }
        }
        #endregion

        /// <summary>
        /// Gets the context menu for the waypoint set on right click.
        /// </summary>
        public ContextMenu ContextMenu
        {
            get
            {
                // A multi-selection of two or more takes priority over SelectedWaypoint, which is
                // only used when this branch is not taken.
                if (SelectedWaypoints != null && SelectedWaypoints.Count > 1)
                {
                    ContextMenu cm = new ContextMenu() { Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 }, HasDropShadow = false };
                    // The models of the selected waypoints are collected for the layer's shared
                    // menu items added at the end of this menu.
                    List<Waypoint> raws = new List<Waypoint>();
                    foreach (WaypointViewModel wp in this.SelectedWaypoints)
                    {
                        raws.Add(wp.Model);
                    }
                    cm.Items.Add(new MenuItem()
                    {
                        Header = "_Delete selected waypoints",
                        Command = new RelayCommand((c) => this.DeleteWaypoints(SelectedWaypoints)),
                        Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Icon_Delete.png")), Height = 16, Width = 16 }
                    });

                    cm.Items.Add(new Separator());
                    // Each model is cast to NamedRecord; a model of any other type makes building
                    // the menu throw InvalidCastException.
                    List<NamedRecord> wpCollections = new List<NamedRecord>();
                    foreach (WaypointViewModel wp in this.SelectedWaypoints)
                    {
                        wpCollections.Add((NamedRecord)wp.Model);
                    }
                    cm.Items.Add(new MenuItem()
                    {
                        Header = "_Mark selected waypoints as Thumbnail",
                        Command = new RelayCommand((c) => ItemActionCommand.ExecuteForItems(wpCollections, null)),
                        Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Thumbnail.png")), Height = 16, Width = 16 }
                    });
                    cm.Items.Add(new Separator());
                    // The layer supplies the remaining menu items for the same list of models.
                    foreach (var x in WaypointLayerViewModel.CreateWaypointMenuItems(raws))
                    {
                        cm.Items.Add(x);
                    }

                    return cm;
                }

                // The single-waypoint menu starts with the waypoint's own items and ends with View
                // on Map.
                if (SelectedWaypoint != null)
                {
                   ContextMenu cm = new ContextMenu() { Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 }, HasDropShadow = false };
                   

                        foreach (var x in this.SelectedWaypoint.ProvideMenuItems())
                        {
                            cm.Items.Add(x);
                        }
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new MenuItem()
                        {
                            Header = "_View on Map",
                            Command = new RelayCommand((c) => this.ZoomTo(this.SelectedWaypoint)),
                            Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/ReefMap_ContextMenu_Icon.png")), Height = 16, Width = 16 }
                        });
                    
                    return cm;
                }

                // With nothing selected, no context menu is shown.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets whether the waypoints should be locked (i.e they will not be draggable by the user).
        /// </summary>
        public bool LockWaypoints
        {
            get
            {
                return this._lockWaypoints;
            }

            set
            {
                // Notifies even when the value does not change, and also raises
                // LockWaypointsButtonImage because that image is derived from this flag.
                this._lockWaypoints = value;
                this.OnPropertyChanged("LockWaypoints");
                this.OnPropertyChanged("LockWaypointsButtonImage");
            }
        }

        /// <summary>
        /// Gets the ImageSource object for the waypoint lock/unlock button icon.
        /// </summary>
        public ImageSource LockWaypointsButtonImage
        {
            get
            {
                // Picks one of the two shared static images, so no new bitmap is created on each
                // read.
                return this._lockWaypoints ? LockedImage : UnlockedImage;
            }
        }

        /// <summary>
        /// Gets or sets whether the waypoints are for export.
        /// </summary>
        public bool ForImageExport
        {
            get
            {
                return _forImageExport;
            }

            set
            {
                this._forImageExport = value;
            }
        }

        /// <summary>
        /// Gets or sets the label size for the waypoints.
        /// </summary>
        public int LabelSizeForImageExport
        {
            get
            {
                return _labelSizeForImageExport;
            }

            set
            {
                this._labelSizeForImageExport = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the pin icons.
        /// </summary>
        public ChartScaleClass PinSize
        {
            get
            {
                return this._pinSize;
            }

            set
            {
                // Raises PinSize here; OnPropertyChanged handles model-side size notifications
                // under a separate name.
                this._pinSize = value; this.OnPropertyChanged("PinSize");
            }
        }

        /// <summary>
        /// Gets or sets whether the set is shown on the map; the waypoint layer adds or removes the
        /// set's overlay when this changes.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this._visible;
            }

            set
            {
                this._visible = value;
                this.OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to display labels next to waypoints.
        /// </summary>
        public bool ShowLabels
        {
            get
            {
                return this._showLabels;
            }

            set
            {
                this._showLabels = value;
                this.OnPropertyChanged("ShowLabels");
            }
        }

        public override string Name
        {
            get
            {
                // Name is stored only on the model; this view model keeps no copy of it.
                return this.Model.Name;
            }

            set
            {
                this.Model.Name = value;
                // This setter raises no notification of its own; a Name change reported by the
                // model is passed on by OnPropertyChanged.
                new ChangeNotifier(this.Model, "Name").getExecute().Invoke();
            }
        }

        /// <summary>
        /// Gets the Extent of the waypoint data set.
        /// </summary>
        public GeographicExtent Extent
        {
            get
            {
                return this.Model.Extent;
            }
        }

        /// <summary>
        /// Gets or sets the color of the waypoints to use for this collection.
        /// </summary>
        public int ColourID
        {
            get
            {
                return this.Model.ColourID;
            }

            set
            {
                // No notification is raised directly here; bindings update when the model reports
                // ColourID, which OnPropertyChanged passes on together with the waypoint lists and
                // Extent.
                this.Model.ColourID = value;
                ChangeNotifier notifier = new ChangeNotifier(this.Model, "ColourID???");
                notifier.getExecute().Invoke();
            }
        }

        /// <summary>
        /// Gets the List of available waypoint color IDs.
        /// </summary>
        public List<int> WaypointColors
        {
            get
            {
                if (this._waypointColors == null)
                {
                    this._waypointColors = new List<int>();
                    // The list holds one index for each palette entry; a palette of 4 colours
                    // gives [0, 1, 2, 3]. Its length is fixed at the first read.
                    for (int i = 0; i < WaypointIconCache.Palette.Length; i++)
                    {
                        this._waypointColors.Add(i);
                    }
                }

                return this._waypointColors;
            }
        }


        /// <summary>
        /// Handle a property change from model
        /// </summary>
        /// <param name="sender">sender of change</param>
        /// <param name="e">event args</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A colour change makes bindings re-read the waypoint list, both selections and the
            // extent as well as ColourID itself.
            if (e.PropertyName == "ColourID")
            {
                this.OnPropertyChanged("ColourID");
                this.OnPropertyChanged("Waypoints");
                this.OnPropertyChanged("SelectedWaypoints");
                this.OnPropertyChanged("SelectedWaypoint");
                this.OnPropertyChanged("Extent");
                return;
            }

            if (e.PropertyName == "Name")
            {
                this.OnPropertyChanged("Name");
                return;
            }

            if (e.PropertyName == "Pinsize")
            {
                this.OnPropertyChanged("Pinsize");
                return;
            }

            if (e.PropertyName == "Showlabel")
            {
                this.OnPropertyChanged("Showlabel");
                return;
            }

            // Extent is passed on; any property name not matched above is ignored.
            if (e.PropertyName == "Extent")
            {
                this.OnPropertyChanged("Extent");
            }
        }

        public NotifyingCollection<WaypointViewModel> Waypoints
        {
            get
            {
                // Lazy creation means this getter never returns null.
                if (this._waypoints == null)
                {
                    this._waypoints = new NotifyingCollection<WaypointViewModel>();
                }

                return this._waypoints;
            }
        }

        /// <summary>
        /// Populates the wp view model based on waypoints in model observable collection.
        /// </summary>
        private void PopulateWaypointObservableCollection()
        {
            // Adds one view model per model waypoint, in model order, each given this view model
            // as its owner.
            foreach (Waypoint wp in this.Model.Waypoints)
            {
                var wpVM = new WaypointViewModel(wp, this);
                this.Waypoints.Add(wpVM);
            }
        }

        /// <summary>
        /// Handle when waypoints changed - update waypoints based on event parameters
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Args for collection change event</param>
        private void OnWaypointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For a Reset, NewItems and OldItems are both null, so nothing happens here; clearing
            // is handled by OnWaypointsCleared.
            if (e.NewItems != null)
            {
                // Added waypoints are appended to the end of the list, whatever their index in the
                // model.
                foreach (Waypoint wp in e.NewItems)
                {
                    var viewModel = new WaypointViewModel(wp, this);
                    this.Waypoints.Add(viewModel);
                }
            }

            if (e.OldItems != null)
            {
                foreach (Waypoint wp in e.OldItems)
                {
                    // Removes the first view model whose Model equals the removed waypoint; a
                    // waypoint with no view model is skipped. For a Move, both lists hold the same
                    // waypoint, so a new view model is appended and the older one is removed,
                    // which leaves the item last.
                    var toHide = this.Waypoints.FirstOrDefault(x => x.Model == wp);
                    if (toHide != null)
                    {
                        this.Waypoints.Remove(toHide);
                    }
                }
            }

            // NumWaypoints reads the model's count, so it is refreshed after every add or remove.
            this.OnPropertyChanged("NumWaypoints");
        }

        /// <summary>
        /// Handle all waypoints cleared.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Args for the event</param>
        private void OnWaypointsCleared(object sender, EventArgs e)
        {
            this.Waypoints.Clear();
        }

        /// <summary>
        /// Gets the number of waypoints in the model.
        /// </summary>
        public int NumWaypoints
        {
            get
            {
                // This counts the model's waypoints, not the view models in Waypoints.
                return this.Model.Waypoints.Count;
            }
        }

        /// <summary>
        /// Gets the start time for the waypoint data capture.
        /// </summary>
        public DateTimeOffset StartTime
        {
            get
            {
                return this.Model.StartTime;
            }
        }

        /// <summary>
        /// Gets the end time for the waypoint data capture.
        /// </summary>
        public DateTimeOffset EndTime
        {
            get
            {
                return this.Model.EndTime;
            }
        }

        /// <summary>
        /// Gets the system time zones
        /// </summary>
        public IEnumerable<TimeZoneInfo> TimeZones
        {
            get
            {
                // Every read queries the system time zone list again.
                return TimeZoneInfo.GetSystemTimeZones();
            }
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                return this.Model.TimeZone;
            }

            set
            {
                // The change is applied through a command object, and no notification is raised
                // here.
                new TimeZoneChangeCommand(this.Model, value).getExecute().Invoke();
            }
        }

        /// <summary>
        /// Gets the start of the waypoint capture session, converted to local datetime from Utc.
        /// </summary>
        public DateTime StartTimeLocalUtc
        {
            get
            {
                // The model's time zone is read on every access, so a later time zone change shows
                // up the next time these properties are read.
                return DepthUnitConverter.ToDisplayTime(this.StartTime, this.Model.TimeZone);
            }
        }

        /// <summary>
        /// Gets the end of the waypoint capture session, converted to a local DateTime from Utc.
        /// </summary>
        public DateTime EndTimeLocalUtc
        {
            get
            {
                return DepthUnitConverter.ToDisplayTime(this.EndTime, this.Model.TimeZone);
            }
        }

        public string MinLatitudeString
        {
            get
            {
                // A model with no extent yet yields an empty string rather than a formatted
                // coordinate; the other three bounds follow the same rule.
                if (this.Model.Extent != null)
                {
                    return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, this.Model.Extent.MinLatitude);
                }

                return string.Empty;
            }
        }

        public string MinLongitudeString
        {
            get
            {
                if (this.Model.Extent != null)
                {
                    return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, this.Model.Extent.MinLongitude);
                }

                return string.Empty;
            }
        }

        public string MaxLatitudeString
        {
            get
            {
                if (this.Model.Extent != null)
                {
                    return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, this.Model.Extent.MaxLatitude);
                }

                return string.Empty;
            }
        }

        public string MaxLongitudeString
        {
            get
            {
                if (this.Model.Extent != null)
                {
                    return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, this.Model.Extent.MaxLongitude);
                }

                return string.Empty;
            }
        }

        public override string ImageSource
        {
            get
            {
                return "pack://application:,,,/LorroZo;component/Resources/WaypointIconSmall.png";
            }
        }

        #region commands for deleting waypoints

        /// <summary>
        /// A new command is built on each read; when it runs, it deletes whatever SelectedWaypoint
        /// is at that moment.
        /// </summary>
        public ICommand DeleteWaypointCommand { get { return new RelayCommand(this.DeleteWaypointCommand_Execute); } }

        public void DeleteWaypoint(WaypointViewModel selectedTreeviewItem)
        {
            // A null item is ignored; otherwise the delete action runs through the layer's shared
            // undo manager.
            if (selectedTreeviewItem != null)
            {
                WaypointLayerViewModel.GetUndoManager().Execute(new WaypointDeleteAction(this.Model, selectedTreeviewItem.Model));
            }
        }

        public void DeleteWaypoints(IEnumerable<WaypointViewModel> waypoints)
        {
            var cmds = new List<Waypoint>();

            // Collects the model of each view model; the view models themselves are not touched
            // here.
            foreach (var wp in waypoints)
            {
                cmds.Add(wp.Model);
            }

            // An empty batch queues no action.
            if (cmds.Count > 0)
            {
                WaypointLayerViewModel.GetUndoManager().Execute(new WaypointCollectionSync(cmds));
            }
        }

        public void ZoomTo(WaypointViewModel selectedTreeviewItem)
        {
            // Switches the active view to the master map before framing, so the map is visible
            // when the extent is applied.
            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
            // Requires a non-null item. The margin is added on each side in the units of Latitude
            // and Longitude. For example, a waypoint at latitude 10 and longitude 20 gives
            // latitudes 9.99667 to 10.00333 and longitudes 19.99667 to 20.00333.
            var margin = 1 / 300.0;
            var master = MainViewModel.Instance.MasterViewViewModel;
            var e = new GeographicExtent();
            e.MinLongitude = selectedTreeviewItem.Model.Longitude - margin;
            e.MaxLongitude = selectedTreeviewItem.Model.Longitude + margin;
            e.MinLatitude = selectedTreeviewItem.Model.Latitude - margin;
            e.MaxLatitude = selectedTreeviewItem.Model.Latitude + margin;
            // Passes no selection, only the extent to frame.
            master.SelectAndFrame(null, e);
        }

        private void DeleteWaypointCommand_Execute(object param)
        {
            // SelectedWaypoint may be null, and DeleteWaypoint then does nothing.
            this.DeleteWaypoint(this.SelectedWaypoint);
        }
        #endregion
    }
}

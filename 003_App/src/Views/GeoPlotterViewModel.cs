/*
 * View model for the map plotter tab, which shows workspace GPS depth tracks and waypoints on a
 * map. The constructor builds an asset set holding a track collection and a waypoint layer, then
 * creates the visual provider whose selection manager is shared with both. It routes Delete, Undo,
 * Redo, Edit and Save commands through a CommandSink. Most commands act on that selection
 * manager's single selected asset and its multi-selection. Save copies the selection to the
 * clipboard instead of writing files. Menu items and several popup view models are rebuilt on each
 * request, so each one reflects the selection at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.RoutedCommands;
using LorroZo.UserControls;

namespace Views
{
    public sealed class GeoPlotterViewModel : ViewModelBase3, IMenuProvider, IVisualProviderHost
    {
        private AssetCollectionSet _assets;

        private bool _waypointPaneExpanded;

        private VisualAssetCollection _dataFileCollection;

        private UndoRedoManager _undoManager;

        private bool _openRegionSelectToolbar;


        private GeoPlotterVisualProvider _visualProvider;


        public GeoPlotterViewModel()
        {
            canClose = false;
            _assets = new AssetCollectionSet();
            // Wraps the workspace's GPSDepthTrack assets for display. The collection is flagged as
            // an extent provider and added to the asset set under key 50, while the waypoint layer
            // is created below with key 80.
            var AssetHolder = new VisualAssetCollection(WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)], null, false);
            AssetHolder.ExtentProvider = true;
            _dataFileCollection = AssetHolder;
            _assets.Add(50, _dataFileCollection);

            VisualProvider = new GeoPlotterVisualProvider(_assets, true, 2, false, default(Color?), true, true)
            {
                ShowCrop = true,
                ShowDropPin = true,
                ContextMenuGenerator = new TrackContextMenuGenerator(this)
            };
            // After each region selection completes, the toolbar opens if at least one asset was
            // selected and closes if none was.
            VisualProvider.GeoPlotterVisualSelectionComplete += (_, __) =>
            { OpenRegionSelectToolbar = VisualProvider.SelectionManager.GetSelectedAssets().Count > 0; };

            WaypointViewModelManager = new WaypointLayerViewModel(_assets, 80, VisualProvider.SelectionManager,
                true);
            // Wiring the waypoint manager and the track collection into the selection manager lets
            // one selection span both tracks and waypoints.
            VisualProvider.SelectionManager.WaypointViewModelManager = WaypointViewModelManager;
            VisualProvider.SelectionManager.GetAssetGroups().Add(AssetHolder);
            VisualProvider.SelectionManager.MultiSelectionManager.PropertyChanged +=
                MultiSelectionManager_PropertyChanged;

            // Dropping a pin on the map is forwarded to the waypoint manager as a request for a
            // new waypoint.
            VisualProvider.GeoPlotterVisualPinDropped +=
                new ItemEventHandler(WaypointViewModelManager.OnNewWaypointRequested);

            CommandSink = new CommandSink();

            // Delete ignores the command parameter. It is enabled when there is a single selected
            // asset or any multi-selected asset.
            CommandSink.Register(ApplicationCommands.Delete, (o) => DeleteCommand_CanExecute(), DeleteCommand_Executed);
            
            CommandSink.Register(ApplicationCommands.Undo, UndoCommand_CanExecute, UndoCommand_Executed);
            CommandSink.Register(ApplicationCommands.Redo, RedoCommand_CanExecute, o => UndoManager.Redo());

            CommandSink.Register(RoutedUICommands.Edit, o => EditCommand_CanExecute(), o => EditCommand_Executed());
            // Save is bound to copying the selection to the clipboard, and is enabled under the
            // same condition as Delete.
            CommandSink.Register(ApplicationCommands.Save, SaveCanExecuteDel, SaveExecutedDel);
        }

        public bool WaypointPaneExpanded
        {
            get
            {
                return _waypointPaneExpanded;
            }
            set
            {
                // Notification is raised only on an actual change, unlike OpenRegionSelectToolbar.
                if (value != _waypointPaneExpanded)
                {
                    _waypointPaneExpanded = value;
                    OnPropertyChanged(nameof(WaypointPaneExpanded));
                }
            }
        }

        /// <summary>
        /// Expands the pane through the property, so change notification fires only if the pane was
        /// collapsed.
        /// </summary>
        public void ShowWaypointPane(WaypointCollection waypoints)
        {
            WaypointPaneExpanded = true;
        }



        public WaypointLayerViewModel WaypointViewModelManager { get; }

        /// <summary>
        /// Gets the CommandSink for routing binding
        /// </summary>
        public CommandSink CommandSink { get; }

        /// <summary>
        /// Gets the UndoManager.
        /// </summary>
        public UndoRedoManager UndoManager => _undoManager ?? (_undoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager()));

        /// <summary>
        /// Adds the single selected asset to the multi-selected items: a track asset contributes
        /// its track and a waypoint contributes its model. It then stores tracks and waypoints
        /// under separate type keys. A type is stored only when at least one item of it exists, so
        /// selecting two tracks and no waypoints stores only a track list.
        /// </summary>
        private void CopySelectionToClipboard()
        {
            var selection = VisualProvider.SelectionManager.MultiSelectionManager.GetSelectedItems();

            if (VisualProvider.SelectionManager.SelectedAsset != null)
            {
                if (VisualProvider.SelectionManager.SelectedAsset is VisualAssetTrackAsset)
                    selection.Add((VisualProvider.SelectionManager.SelectedAsset as VisualAssetTrackAsset).Track);
                else if (VisualProvider.SelectionManager.SelectedAsset is VisualAssetWaypoint)
                    selection.Add((VisualProvider.SelectionManager.SelectedAsset as VisualAssetWaypoint).Waypoint.Model);
            }

            var tracks = selection.OfType<GPSDepthTrack>().ToList();
            if (tracks.Count > 0)
                ClipboardObjectStore.Store(typeof(GPSDepthTrack), tracks);

            var waypoints = selection.OfType<Waypoint>().ToList();
            if (waypoints.Count > 0)
                ClipboardObjectStore.Store(typeof(Waypoint), waypoints);
        }

        private bool DeleteCommand_CanExecute()
        {
            return VisualProvider.SelectionManager.SelectedAsset != null || VisualProvider.SelectionManager.MultiSelectionManager.AssetsSelected;
        }


        private bool EditCommand_CanExecute()
        {
            return VisualProvider.SelectionManager.SelectedAsset != null;
        }

        private void EditCommand_Executed()
        {
            VisualProvider.SelectionManager.SelectedAsset?.Edit();
        }

        /// <summary>
        /// Opens the delete dialog unless the single selected asset is a waypoint, in which case
        /// nothing happens here. No single selection with a multi-selection still opens the dialog.
        /// </summary>
        private void DeleteSelection()
        {
            if (VisualProvider.SelectionManager.SelectedAsset == null || !(VisualProvider.SelectionManager.SelectedAsset is VisualAssetWaypoint))
            {

                // Each read of DeleteSelectedItemsPopupViewModel builds a fresh dialog view model
                // bound to the current selection manager.
                DeleteItemsDialog popup = new DeleteItemsDialog
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    DataContext = DeleteSelectedItemsPopupViewModel
                };
                (Application.Current.MainWindow as MainWindow2).BeginBusy();
                // ShowDialog blocks until the dialog closes, so the main window stays busy for the
                // dialog's whole lifetime. The cast assumes the main window is a MainWindow2.
                popup.ShowDialog();
                (Application.Current.MainWindow as MainWindow2).EndBusy();
            }
        }








        /// <summary>
        /// The view extent changes only when desiredExtent is non-null; otherwise the asset is
        /// selected and the current view is kept.
        /// </summary>
        public void SelectAndFrame(NamedRecord asset, GeographicExtent desiredExtent)
        {
            SelectTrackAsset(asset);
            if (desiredExtent != null)
                VisualProvider.DesiredExtent = desiredExtent;

        }

        /// <summary>
        /// Searches every collection in the asset set for a visual whose track, map or project is
        /// the same object as asset, compared by reference rather than equality. The first match is
        /// selected and the search stops. If nothing matches, the selection is left unchanged.
        /// </summary>
        public void SelectTrackAsset(NamedRecord asset)
        {
            foreach (var kvp in _assets.AssetCollections)
            {
                foreach (var lst in kvp.Value)
                {
                    var visAsset = lst.VisualAssets.FirstOrDefault(vis =>
                        (vis is VisualAssetTrackAsset && ReferenceEquals((vis as VisualAssetTrackAsset).Track, asset))
                        || (vis is MapNode && ReferenceEquals((vis as MapNode).Map, asset))
                        || (vis is VisualAssetProjectAsset && ReferenceEquals((vis as VisualAssetProjectAsset).Project, asset)));
                    if (visAsset != null)
                    {
                        VisualProvider.SelectionManager.SelectAsset(visAsset, false, true);
                        return;
                    }
                }
            }
        }

        private void MultiSelectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Gets or Sets if the region select toolbar is open
        /// </summary>
        public bool OpenRegionSelectToolbar
        {
            get
            {
                return _openRegionSelectToolbar;
            }

            // Raises notification on every set, even when the value is unchanged.
            set
            {
                _openRegionSelectToolbar = value;
                OnPropertyChanged(nameof(OpenRegionSelectToolbar));
            }
        }


        public GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return _visualProvider;
            }
            set
            {
                _visualProvider = value;
            }
        }

        public override string Name
        {
            get
            {
                return "BoatOpsTab";
            }
            // The name is fixed, so assignments are ignored.
            set
            {
                //NO OP
            }
        }

        public override string ImageSource
        {
            get
            {
                return @"pack://application:,,,/LorroZo;component/Resources/Tools20.png";
            }
        }



        /// <summary>
        /// False unless a track is multi-selected and side scan is licensed. Only then are the
        /// selected assets checked, and one track asset with side scan is enough to return true.
        /// </summary>
        public bool SelectedTracksContainSidescan
        {
            get
            {
                if (VisualProvider.SelectionManager.MultiSelectionManager.TrackSelected && LicenseStatus.Instance.SideScanEnabled)
                {
                    return VisualProvider.SelectionManager.GetSelectedAssets().Where(a => a is VisualAssetTrackAsset).Cast<VisualAssetTrackAsset>().Any(a => a.Track.HasSidescan);
                }

                return false;
            }
        }

        /// <summary>
        /// Snapshots the currently multi-selected waypoints into a new view model on each access.
        /// The copy and move variants differ only in header text and the Move flag.
        /// </summary>
        public WaypointSelectionViewModel CopyWaypointsControlViewModel
        {
            get
            {
                var wps = WaypointViewModelManager.MultiSelectedWaypoints.Select(a => a.Waypoint.Model).ToList();
                return new WaypointSelectionViewModel
                {
                    HeaderText = "Copy Selected Waypoints To:\n",
                    WaypointCollections = WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels,
                    Move = false,
                    Waypoints = wps
                };
            }
        }

        public WaypointSelectionViewModel MoveWaypointsControlViewModel
        {
            get
            {
                var wps = WaypointViewModelManager.MultiSelectedWaypoints.Select(a => a.Waypoint.Model).ToList();
                return new WaypointSelectionViewModel
                {
                    HeaderText = "Move Selected Waypoints To:\n",
                    WaypointCollections = WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels,
                    Move = true,
                    Waypoints = wps
                };
            }
        }

        /// <summary>
        /// A new command is returned on each read. Its action reads the multi-selected items when
        /// it executes, not when the command is fetched.
        /// </summary>
        public ICommand WriteSelectedAssets
        {
            get
            {
                return new RelayCommand((o) => ItemActionCommand.ExecuteForItems(VisualProvider.SelectionManager.MultiSelectionManager.GetSelectedItems(), null));
            }
        }

        public DeleteAssetsDialogViewModel DeleteSelectedItemsPopupViewModel
        {
            get
            {
                return new DeleteAssetsDialogViewModel(VisualProvider.SelectionManager);
            }
        }

        /// <summary>
        /// Builds a new list on each call. The order is: an Export submenu (Hypack and SmalTrak
        /// waypoints, plus export settings when side scan is licensed), a separator, the two track
        /// export items, another separator, then the undo manager's items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            List<object> items = new List<object>();
            var export = new MenuItem
            {
                Header = "Export",
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri(@"pack://application:,,,/LorroZo;component/Resources/Arrow20.png")),
                    Height = 16, Width = 16
                }
            };

            export.Items.Add(new MenuItem
            {
                Header = "Hypack Waypoints", Command = MenuCommands.ExportHypackWaypoints,
                Icon = new Image
                {
                    Source =
                        new BitmapImage(
                            new Uri(@"pack://application:,,,/LorroZo;component/Resources/Waypoint_16.png")),
                    Height = 16, Width = 16
                }
            });
            export.Items.Add(new MenuItem
            {
                Header = "SmalTrak Waypoints", Command = MenuCommands.ExportSmallTrakWaypoints,
                Icon = new Image
                {
                    Source =
                        new BitmapImage(
                            new Uri(@"pack://application:,,,/LorroZo;component/Resources/WayPointST_16.png")),
                    Height = 16, Width = 16
                }
            });
            if (LicenseStatus.Instance.SideScanEnabled)
            {
                export.Items.Add(new MenuItem
                {
                    Header = "Export Settings For Selected Tracks",
                    Command = MenuCommands.ExportSettings,
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri(@"pack://application:,,,/LorroZo;component/Resources/HypackIcon.png")),
                        Height = 16,
                        Width = 16
                    }
                });
            }
            items.Add(export);
            items.Add(new Separator());
            items.Add(new MenuItem
            {
                Header = "Export Track Waypoints",
                Command = MenuCommands.ExportTrackWaypoints,
                Icon = new Image { Source = new BitmapImage(new Uri(@"pack://application:,,,/LorroZo;component/Resources/TrackPoints_16.png")), Height = 16, Width = 16 }
            });
            items.Add(new MenuItem
            {
                Header = "Export Track Points",
                Command = MenuCommands.ExportTrackPoints,
                Icon = new Image { Source = new BitmapImage(new Uri(@"pack://application:,,,/LorroZo;component/Resources/Arrow20.png")), Height = 16, Width = 16 }
            });
            items.Add(new Separator());
            // Reading UndoManager here creates it if no command has touched it yet.
            items.AddRange(UndoManager.CreateMenuItems());
            return items;
        }

        #region Command Implementations 

        private void DeleteCommand_Executed(object param)
        {
            DeleteSelection();
        }

        private bool UndoCommand_CanExecute(object param)
        {
            return UndoManager.CanUndo();
        }

        private void UndoCommand_Executed(object param)
        {
            UndoManager.Undo();
        }

        private bool RedoCommand_CanExecute(object param)
        {
            return UndoManager.CanRedo();
        }

        /// <summary>
        /// Shares Delete's condition, so Save is available whenever a single or multi-selection
        /// exists.
        /// </summary>
        private bool SaveCanExecuteDel(object param)
        {
            return DeleteCommand_CanExecute();
        }

        private void SaveExecutedDel(object param)
        {
            CopySelectionToClipboard();
        }
        #endregion
    }
}

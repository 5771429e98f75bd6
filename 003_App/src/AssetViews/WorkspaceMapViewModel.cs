/*
 * Drives a map workspace: it builds a plot layer collection holding a track layer under key 50 and
 * a waypoint layer under key 80, and a GeoPlotterVisualProvider that draws them. All selection
 * state is read through VisualProvider.SelectionManager, meaning its single SelectedAsset plus its
 * MultiSelectionManager. Save, delete, write, edit and the copy/move waypoint view models are all
 * built from that state. Delete, undo, redo, edit and save commands are registered on a
 * CommandSink, enabled by the selection or by the lazily created undo manager. ProvideMenuItems
 * assembles export menu entries and appends the undo manager's own items.
 */
namespace AssetViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using LorroZo;
    using LorroZo.Models;
    using LorroZo.UserControls;
    using LorroZo.ViewModels;

    public sealed class WorkspaceMapViewModel : LayerViewModel, IMenuProvider, ICommandHost
    {
        private PlotLayerCollection layers;
        private bool waypointPaneExpanded;
        private readonly WaypointLayerViewModel waypointManager;
        private TrackAssetProvider trackLayer;
        private readonly CommandSink commandSink;
        private UndoRedoManager undoManager;
        private bool openRegionSelectToolbar;
        private LorroZo.UserControls.GeoPlotterVisualProvider visualProvider;
        public WorkspaceMapViewModel()
        {
            canClose = false;
            layers = new PlotLayerCollection();
            // The track layer is built over the workspace's GPSDepthTrack asset set and is added
            // to the selection manager's asset groups further down.
            trackLayer = new TrackAssetProvider(WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)], null, false)
            {
                ExtentProvider = true,
            };
            layers.Add(50, trackLayer);
            // This must come before the waypoint manager is built, because that manager takes
            // VisualProvider.SelectionManager.
            VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(layers, true, 2, false, null, true, true)
            {
                ShowCrop = true,
                ContextMenuGenerator = new TrackContextMenuGenerator(this),
            };
            VisualProvider.GeoPlotterVisualSelectionComplete += OnSelectionComplete;
            // After creation, the manager is handed back to the selection manager so each side can
            // reach the other.
            waypointManager = new WaypointLayerViewModel(layers, 80, VisualProvider.SelectionManager, true);
            VisualProvider.SelectionManager.WaypointViewModelManager = waypointManager;
            VisualProvider.SelectionManager.GetAssetGroups().Add(trackLayer);
            VisualProvider.SelectionManager.MultiSelectionManager.PropertyChanged += (a, b) => { };
            // WaypointViewModelManager returns waypointManager, so this subscription only works
            // after the assignment above.
            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.OnNewWaypointRequested;
            // The Register calls below reach the sink through the CommandSink property, so this
            // assignment must come first or they would dereference null.
            commandSink = new CommandSink();
            CommandSink.Register(ApplicationCommands.Delete, a => CanDelete(a), a => DeleteSelection());
            CommandSink.Register(ApplicationCommands.Undo, a => CanUndo(a), a => Undo(a));
            // Undo, redo and their enable checks all go through UndoManager and so share one
            // lazily created instance.
            CommandSink.Register(ApplicationCommands.Redo, a => CanRedo(a), a => UndoManager.Redo());
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.Edit, a => CanEdit(a), a => EditSelectedAsset());
            // Save is enabled for either a single selected asset or any multi-selection.
            CommandSink.Register(ApplicationCommands.Save, a => HasSelection(), a => Save(a));
        }

        public bool WaypointPaneExpanded
        {
            get
            {
                return waypointPaneExpanded;
            }
            set
            {
                // Notification fires only when the value actually changes.
                if (value != waypointPaneExpanded)
                {
                    waypointPaneExpanded = value;
                    OnPropertyChanged(ResourceStrings.Lookup(907098843));
                }
            }
        }

        public void ExpandWaypointPane(WaypointCollection collection)
        {
            WaypointPaneExpanded = true;
        }

        public WaypointLayerViewModel WaypointViewModelManager => waypointManager;

        public CommandSink CommandSink => commandSink;

        /// <summary>
        /// Built on first access around the static WaypointLayerViewModel.GetUndoManager(); the
        /// commands and menu items then reuse it.
        /// </summary>
        public UndoRedoManager UndoManager => undoManager ?? (undoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager()));

        /// <summary>
        /// The multi-selection items are combined with the single SelectedAsset: a track asset
        /// contributes its Track and a waypoint asset its model. The result is split by type, and
        /// each non-empty group goes to fp.crt with its type. For example, two selected tracks plus
        /// one selected waypoint give two calls, one with 2 tracks and one with 1 waypoint.
        /// </summary>
        private void SaveSelection()
        {
            List<ExportableItem> waypointCollections = VisualProvider.SelectionManager.MultiSelectionManager.GetSelectedItems();
            if (VisualProvider.SelectionManager.SelectedAsset != null)
            {
                if (VisualProvider.SelectionManager.SelectedAsset is VisualAssetTrackAsset)
                {
                    waypointCollections.Add((VisualProvider.SelectionManager.SelectedAsset as VisualAssetTrackAsset).Track);
                }
                else if (VisualProvider.SelectionManager.SelectedAsset is VisualAssetWaypoint)
                {
                    waypointCollections.Add((ExportableItem)(VisualProvider.SelectionManager.SelectedAsset as VisualAssetWaypoint).Waypoint.Model);
                }
            }

            // OfType drops any selected item that is neither a GPSDepthTrack nor a Waypoint.
            List<GPSDepthTrack> tracks = waypointCollections.OfType<GPSDepthTrack>().ToList();
            if (tracks.Count > 0)
            {
                fp.crt(tracks, typeof(GPSDepthTrack));
            }

            List<Waypoint> waypoints = waypointCollections.OfType<Waypoint>().ToList();
            if (waypoints.Count > 0)
            {
                fp.crt(waypoints, typeof(Waypoint));
            }
        }

        private bool HasSelection()
        {
            return VisualProvider.SelectionManager.SelectedAsset != null || VisualProvider.SelectionManager.MultiSelectionManager.AssetsSelected;
        }

        private bool HasSelectedAsset()
        {
            return VisualProvider.SelectionManager.SelectedAsset != null;
        }

        private void EditSelectedAsset()
        {
            VisualProvider.SelectionManager.SelectedAsset?.Edit();
        }

        /// <summary>
        /// The dialog opens only when there is no single selection or the single selection is not a
        /// waypoint; a lone selected waypoint does nothing here. The main window is marked busy for
        /// exactly as long as the modal ShowDialog runs.
        /// </summary>
        private void DeleteSelection()
        {
            if (VisualProvider.SelectionManager.SelectedAsset == null || !(VisualProvider.SelectionManager.SelectedAsset is VisualAssetWaypoint))
            {
                var q = new DeleteItemsDialog();
                q.Owner = Application.Current.MainWindow;
                q.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The property builds a new dialog view model on each read.
                q.DataContext = DeleteSelectedItemsPopupViewModel;
                (Application.Current.MainWindow as Views.MainWindow2).BeginBusy();
                q.ShowDialog();
                (Application.Current.MainWindow as Views.MainWindow2).EndBusy();
            }
        }

        /// <summary>
        /// The asset is selected first; a null extent leaves the current view unchanged.
        /// </summary>
        public void SelectAssetAtExtent(ExportableItem proj, LorroZo.Core.Geo.Geometry.GeographicExtent extent)
        {
            SelectAssetForItem(proj);
            if (extent != null)
            {
                VisualProvider.DesiredExtent = extent;
            }
        }

        /// <summary>
        /// Every visual layer in every entry of AssetCollections is scanned. An asset matches when
        /// its track, map or project compares equal to proj with ==. The first match is selected
        /// and the method returns; with no match the selection is left unchanged.
        /// </summary>
        public void SelectAssetForItem(ExportableItem proj)
        {
            SelectableItem asset = null;
            foreach (KeyValuePair<int, List<VisualLayer>> x in layers.AssetCollections)
            {
                foreach (var collection in x.Value)
                {
                    asset = collection.VisualAssets.FirstOrDefault(a =>
                        (a is VisualAssetTrackAsset && (a as VisualAssetTrackAsset).Track == proj)
                        || (a is VisualMapAsset) && (a as VisualMapAsset).Map == proj
                        || (a is VisualAssetProjectAsset) && (a as VisualAssetProjectAsset).Project == proj);
                    if (asset != null)
                    {
                        VisualProvider.SelectionManager.SelectAsset(asset, false, true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The region toolbar opens when the finished selection holds at least one asset and closes
        /// when it holds none.
        /// </summary>
        private void OnSelectionComplete(object a, SelectionCompleteEventArgs b)
        {
            OpenRegionSelectToolbar = VisualProvider.SelectionManager.GetSelectedAssets().Count > 0;
        }

        public bool OpenRegionSelectToolbar
        {
            get
            {
                return openRegionSelectToolbar;
            }
            // Unlike WaypointPaneExpanded, this setter raises a notification even when the value
            // is unchanged.
            set
            {
                openRegionSelectToolbar = value;
                OnPropertyChanged(ResourceStrings.Lookup(907098806));
            }
        }

        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return visualProvider;
            }
            set
            {
                visualProvider = value;
            }
        }

        public override string Name
        {
            get => ResourceStrings.Lookup(907098772);
            // Assignments are ignored, so the name always comes from the lookup.
            set
            {
            }
        }

        public override string ImageSource => ResourceStrings.Lookup(907054605);

        /// <summary>
        /// True only when the multi-selection includes a track, the SS flag is set, and at least
        /// one selected track asset has sidescan. Because &amp;&amp; short-circuits, the asset scan
        /// is skipped when either earlier test fails.
        /// </summary>
        public bool SelectedTracksContainSidescan =>
            (VisualProvider.SelectionManager.MultiSelectionManager.TrackSelected && dje_zBTGVDSSRN8SQU5QD388CW_ejd.dje_zQKMECQVD_ejd.SS)
            && VisualProvider.SelectionManager.GetSelectedAssets().Where(a => a is VisualAssetTrackAsset).Cast<VisualAssetTrackAsset>()
            .Any(a => a.Track.HasSidescan);

        /// <summary>
        /// Each read builds a new view model from the waypoints multi-selected at that moment. It
        /// differs from the move version only in its header and the Move flag.
        /// </summary>
        public WaypointSelectionViewModel CopyWaypointsControlViewModel
        {
            get
            {
                List<Waypoint> waypoints = WaypointViewModelManager.MultiSelectedWaypoints.Select(a => a.Waypoint.Model).ToList();
                return new WaypointSelectionViewModel()
                {
                    HeaderText = ResourceStrings.Lookup(907098758),
                    WaypointCollections = WaypointCollectionsViewModel.dje_zQKMECQVD_ejd.WaypointCollectionViewModels,
                    Move = false,
                    Waypoints = waypoints,
                };
            }
        }

        public WaypointSelectionViewModel MoveWaypointsControlViewModel
        {
            get
            {
                List<Waypoint> waypoints = WaypointViewModelManager.MultiSelectedWaypoints.Select(a => a.Waypoint.Model).ToList();
                return new WaypointSelectionViewModel()
                {
                    HeaderText = ResourceStrings.Lookup(907098724),
                    WaypointCollections = WaypointCollectionsViewModel.dje_zQKMECQVD_ejd.WaypointCollectionViewModels,
                    Move = true,
                    Waypoints = waypoints,
                };
            }
        }

        /// <summary>
        /// A new command is built on each read and has no CanExecute test.
        /// </summary>
        public ICommand WriteSelectedAssets => new RelayCommand(WriteSelected);

        public DeleteAssetsDialogViewModel DeleteSelectedItemsPopupViewModel => new DeleteAssetsDialogViewModel(VisualProvider.SelectionManager);

        /// <summary>
        /// Each call builds fresh menu objects. The submenu always holds two entries and gains a
        /// third only when the SS flag is set. It is followed by a separator, two export entries,
        /// another separator and the undo manager's items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            var l = new List<object>();
            var spatialQueriesMenu = new MenuItem()
            {
                Header = ResourceStrings.Lookup(907098690),
                Icon = new Image() { Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907054674))), Height = 16, Width = 16 },
            };
            spatialQueriesMenu.Items.Add(new MenuItem()
            {
                Header = ResourceStrings.Lookup(907098702),
                Command = MenuCommands.ExportHypackWaypoints,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907098685))),
                    Height = 16,
                    Width = 16,
                },
            });
            spatialQueriesMenu.Items.Add(new MenuItem()
            {
                Header = ResourceStrings.Lookup(907099106),
                Command = MenuCommands.ExportSmallTrakWaypoints,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907079735))),
                    Height = 16,
                    Width = 16,
                },
            });
            if (dje_zBTGVDSSRN8SQU5QD388CW_ejd.dje_zQKMECQVD_ejd.SS)
            {
                spatialQueriesMenu.Items.Add(new MenuItem()
                {
                    Header = ResourceStrings.Lookup(907087866),
                    Command = MenuCommands.ExportSettings,
                    Icon = new Image()
                    {
                        Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907053226))),
                        Height = 16,
                        Width = 16,
                    },
                });
            }

            l.Add(spatialQueriesMenu);
            l.Add(new Separator());
            l.Add(new MenuItem()
            {
                Header = ResourceStrings.Lookup(907099094),
                Command = MenuCommands.ExportTrackWaypoints,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907059661))),
                    Height = 16,
                    Width = 16,
                },
            });
            l.Add(new MenuItem()
            {
                Header = ResourceStrings.Lookup(907099082),
                Command = MenuCommands.ExportTrackPoints,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(907099042))),
                    Height = 16,
                    Width = 16,
                },
            });
            l.Add(new Separator());
            l.AddRange(UndoManager.CreateMenuItems());
            return l;
        }

        private bool CanDelete(object a) => HasSelection();

        private bool CanUndo(object a) => UndoManager.CanUndo();

        private void Undo(object a) => UndoManager.Undo();

        private bool CanRedo(object a) => UndoManager.CanRedo();

        private bool CanEdit(object a) => HasSelectedAsset();

        private void Save(object a) => SaveSelection();

        /// <summary>
        /// Only multi-selection items are written; unlike SaveSelection, the single SelectedAsset
        /// is not added.
        /// </summary>
        private void WriteSelected(object a) => ItemActionCommand.ExecuteForItems(VisualProvider.SelectionManager.MultiSelectionManager.GetSelectedItems(), null);
    }
}

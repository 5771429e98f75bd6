/*
 * Assembles and drives the project's editable map. The constructor builds one plotter over a
 * shared AssetCollectionSet, registers the land-area polygon, boundary and spot-depth layers with
 * a MapLayerListController, and adds track points, the map area and waypoints to the same set. It
 * also wires plotter, model and collection events and routes the standard edit commands through a
 * CommandSink. Any change to a boundary component reaches RefreshMapBoundaryPolygons, which
 * rebuilds the filled land-area layer and marks the project for regeneration. The plotter's mouse
 * mode is shared state: spot-depth editing saves and restores it, while DefineMapArea pushes and
 * pops the DefineMap mode.
 */
namespace Views
{
    public sealed class ProjectMapViewModel : ViewModelBase3, IMenuProvider, IVisualProviderHost
    {
        /// <summary>
        /// Backing store for Assets, created on first read of that property.
        /// OnComponentTracksChanged keeps it in step with the model's component tracks.
        /// </summary>
        public NotifyingCollection<NamedRecord> assets;
        private AssetCollectionSet assetCollections;
        private readonly WaypointLayerViewModel waypointViewModelManager;
        private UndoRedoManager undoManager;
        /// <summary>
        /// Kept in a field because the weak event manager holds the listener only weakly. Without
        /// this strong reference the listener could be collected and collection notifications would
        /// silently stop.
        /// </summary>
        protected readonly WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs> collectionChangedListener;
        /// <summary>
        /// Same reason as the collection listener: this field is what keeps the model's
        /// property-change subscription alive for the lifetime of this view model.
        /// </summary>
        protected readonly WeakEventListener<System.ComponentModel.PropertyChangedEventArgs> propertyChangedListener;
        private readonly TrackPointsViewModel trackPointDisplayVm;
        private readonly MapLayerListController mapLayerViewModelDisplayManager;
        private readonly LorroZo.ViewModels.ProjectLayers.MapBoundaryMapLayerViewModel mapBoundaryPolyLineViewModel;
        private readonly MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent> mapBoundaryPolygonsViewModel;
        private readonly LorroZo.ViewModels.ProjectLayers.SpotDepthLayerViewModel spotDepthsViewModel;
        /// <summary>
        /// Result of the last RefreshMapBoundaryPolygons call, before inversion. It is set only
        /// there, through the private setter.
        /// </summary>
        private System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Polygon> mapBoundaryPolygons;
        private readonly CommandSink commandSink;
        private readonly GpsDepthTrackDropHandler dropHandler;
        /// <summary>
        /// Mouse mode saved when spot-depth editing is switched on, and put back when it is
        /// switched off.
        /// </summary>
        private LorroZo.ViewModels.eVisualPlotterMouseMode previousMouseMode;
        private readonly LorroZo.ViewModels.ProjectViewModel projectViewModel;
        private LorroZo.Models.Project model;
        private bool defineMapArea;
        private LorroZo.UserControls.GeoPlotterVisualProvider visualProvider;

        /// <summary>
        /// Order matters here. Model must be set before TrackPointsViewModel reads
        /// Model.CompositeTrack. UndoManager and VisualProvider must exist before the layer
        /// controller that takes them. Both boundary layers must be registered before
        /// RefreshMapBoundaryPolygons and the command registrations that use them.
        /// </summary>
        public ProjectMapViewModel(LorroZo.ViewModels.ProjectViewModel projectViewModel)
        {
            dropHandler = new GpsDepthTrackDropHandler(this);
            this.projectViewModel = projectViewModel;
            Model = projectViewModel.Model;
            // Wraps the manager returned by the static WaypointLayerViewModel.GetUndoManager. The
            // result is then passed to the layer controller and the track points, so their actions
            // share one undo history with this view model.
            UndoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager());
            assetCollections = new AssetCollectionSet();
            // The plotter draws whatever sits in assetCollections. The Show flags turn on its
            // generate-map, draw, crop and drop-pin tools. The context menu builder is given this
            // view model, which is an IMenuProvider.
            VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(assetCollections, true, 2, false, default(System.Nullable<System.Windows.Media.Color>), true, false)
            {
                ShowGenerateMap = true,
                ShowDraw = true,
                ShowCrop = true,
                ShowDropPin = true,
                ContextMenuGenerator = new ContextMenuBuilder(this)
            };
            // The controller shares the plotter, the asset set, the selection manager and the undo
            // manager, so every layer added to it draws, selects and undoes through the same
            // objects.
            mapLayerViewModelDisplayManager = new MapLayerListController(VisualProvider, assetCollections, VisualProvider.SelectionManager, UndoManager, null);
            MapLayerListController polygonLayerController = MapLayerViewModelDisplayManager;
            LineStyle2 polygonStyle = new LineStyle2(null);
            polygonStyle.SetOwnFill(new BitmapVectorColour(System.Windows.Media.Colors.DarkGoldenrod));
            // Land-area polygon layer with a DarkGoldenrod fill at 0.3 opacity. It starts with no
            // components; RefreshMapBoundaryPolygons fills it.
            MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent> viewModelComponent = new MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>(new LorroZo.Models.ProjectLayers.PolygonMapLayer2(polygonStyle, LocalizedStrings.Get(303857915), LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.LandArea, true, null, true, 1f), null, MapLayerViewModelDisplayManager, false)
            {
                Opacity = 0.3f
            };
            this.mapBoundaryPolygonsViewModel = viewModelComponent;
            polygonLayerController.AddLayer(viewModelComponent);
            MapLayerListController boundaryLayerController = MapLayerViewModelDisplayManager;
            LineStyle2 boundaryStyle = new LineStyle2(null);
            boundaryStyle.SetOwnOutline(new BitmapVectorColour(System.Windows.Media.Colors.Black));
            boundaryStyle.LineWidth = new System.Nullable<int>(2);
            // Boundary layer built from the model's current map boundaries, drawn with a black
            // 2-pixel outline. It starts visible and in editing mode, and it receives this view
            // model as its host.
            var mapBoundaryMapLayerViewModel = new LorroZo.ViewModels.ProjectLayers.MapBoundaryMapLayerViewModel(new MapBoundaryLayer(boundaryStyle, LocalizedStrings.Get(303857822), LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType.Shoreline, true, projectViewModel.Model.GetMapBoundaries(), true, 1f), null, MapLayerViewModelDisplayManager, this)
            {
                IsEditing = true,
                IsVisible = true
            };
            this.mapBoundaryPolyLineViewModel = mapBoundaryMapLayerViewModel;
            boundaryLayerController.AddLayer(mapBoundaryMapLayerViewModel);
            // Both subscriptions lead to RefreshMapBoundaryPolygons, so adding, removing or
            // reshaping any boundary component rebuilds the land-area polygons.
            MapBoundaryPolyLineViewModel.MapLayerComponentsChanged += new System.EventHandler<ItemListEventArgs>(OnMapLayerComponentsChanged);
            MapBoundaryPolyLineViewModel.MapLayerComponentChanged += new System.EventHandler<ComponentEventArgs>(OnMapLayerComponentChanged);
            // The hardness manager is cast with as, so the track points receive null when it is
            // not a HardnessLayerManager.
            TrackPointsViewModel trackPoints = new TrackPointsViewModel(Model.CompositeTrack, UndoManager, VisualProvider, PaletteFactory.DefaultTrackPalette, assetCollections, projectViewModel, projectViewModel.hardness_manager_view_model.hardness_manager as HardnessLayerManager);
            // The hardness manager view model itself is assigned after construction, since the
            // constructor takes only the manager.
            trackPoints.hardness_manager_view_model = projectViewModel.hardness_manager_view_model;
            trackPointDisplayVm = trackPoints;
            // The numbers given to Add here and below (1500, 2000, 4000) set the draw
            // order of the track points, map area layer and waypoints.
            assetCollections.Add(1500, TrackPointDisplayVm.visual_asset_collection_trackpoints);
            // Loads the spot-depth components on demand before the layer view model wraps them.
            if (Model.SpotDepthsLayer.RequiresComponentLoad)
            {
                Model.SpotDepthsLayer.LoadComponents();
            }
            MapLayerListController spotDepthLayerController = MapLayerViewModelDisplayManager;
            // Spot depths start out read-only; the EditingSpotDepths property switches them into
            // editing.
            var spotDepthLayerViewModel = new LorroZo.ViewModels.ProjectLayers.SpotDepthLayerViewModel(Model.SpotDepthsLayer, null, MapLayerViewModelDisplayManager, this)
            {
                IsEditing = false
            };
            spotDepthLayerController.AddLayer(this.spotDepthsViewModel = spotDepthLayerViewModel);
            assetCollections.Add(2000, new ProjectMapAreaLayer(projectViewModel));
            // The waypoint manager and the selection manager are linked both ways. The manager
            // gets the selection manager here, and the next line hands the manager back to it.
            waypointViewModelManager = new WaypointLayerViewModel(assetCollections, 4000, VisualProvider.SelectionManager, false);
            VisualProvider.SelectionManager.WaypointViewModelManager = WaypointViewModelManager;
            // Fires when a plotter selection finishes. In DefineMap mode, with a selection box and
            // a model extent present, it runs hardness generation over the box and then clears the
            // box. In every case it ends by setting DefineMapArea to false, which pops DefineMap
            // mode if it is still active.
            VisualProvider.GeoPlotterVisualSelectionComplete += new ExtentEventHandler(delegate (object sender, ExtentChangedEventArgs e)
            {
                if (VisualProvider.VisualPlotterMouseMode == LorroZo.ViewModels.eVisualPlotterMouseMode.DefineMap && VisualProvider.SelectionBox != null && Model.Extent != null)
                {
                    // getExecute runs the command directly, outside UndoManager, so this
                    // step is not undoable from the map's undo menu.
                    new HardnessGenerationCommand(Model, VisualProvider.SelectionBox).getExecute()();
                    VisualProvider.SelectionBox = null;
                }
                DefineMapArea = false;
            });
            // While a box is being dragged, changes feed the defined map range; see
            // OnVisualSelectionChanged.
            VisualProvider.GeoPlotterVisualSelectionChanged += new OptionEventHandler(OnVisualSelectionChanged);
            VisualProvider.GeoPlotterVisualPinDropped += new ItemEventHandler(WaypointViewModelManager.OnNewWaypointRequested);
            // An empty property name subscribes to every property change on the model.
            // OnModelPropertyChanged then forwards only the ones it checks.
            System.ComponentModel.PropertyChangedEventManager.AddListener((System.ComponentModel.INotifyPropertyChanged)Model, (System.Windows.IWeakEventListener)(this.propertyChangedListener = new WeakEventListener<System.ComponentModel.PropertyChangedEventArgs>(OnModelPropertyChanged)), string.Empty);
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(Model.ComponentTracks, this.collectionChangedListener = new WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(OnComponentTracksChanged));
            // Computes the initial land-area polygons now that both boundary layers exist.
            RefreshMapBoundaryPolygons();
            commandSink = new CommandSink();
            // Delete is enabled by CanDelete and runs DeleteSelection, which acts on every kind of
            // selection.
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Delete, CanExecuteDelete, (object p) =>
            {
                DeleteSelection();
            });
            // Paste, copy, cut and select-all act only on the boundary layer's components.
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Paste, (object p) => MapBoundaryPolyLineViewModel.CanPasteComponents(), ExecutePaste);
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Undo, CanExecuteUndo, ExecuteUndo);
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Redo, CanExecuteRedo, (object p) =>
            {
                UndoManager.Redo();
            });
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Copy, (object p) => MapBoundaryPolyLineViewModel.ComponentsSelected(), ExecuteCopy);
            CommandSink.Register(System.Windows.Input.ApplicationCommands.Cut, CanExecuteCut, ExecuteCut);
            // Select-all is enabled only while the boundary layer holds at least one component.
            CommandSink.Register(System.Windows.Input.ApplicationCommands.SelectAll, (object p) => System.Linq.Enumerable.Any(MapBoundaryPolyLineViewModel.ViewModelComponents), (object p) =>
            {
                MapBoundaryPolyLineViewModel.SelectAllComponents();
            });
            // Edit geometry works on the selected map item. Edit opens the selected track point.
            // Cancel and commit end an in-progress boundary component edit.
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.EditGeometry, CanExecuteEditGeometry, ExecuteEditGeometry);
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.Edit, CanExecuteEdit, ExecuteEdit);
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.CancelEdit, (object p) => MapBoundaryPolyLineViewModel.IsEditingComponent, ExecuteCancelEdit);
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.CommitEdit, CanExecuteCommitEdit, ExecuteCommitEdit);
            // New is always enabled and starts a fresh boundary component in editing mode.
            CommandSink.Register(System.Windows.Input.ApplicationCommands.New, (object p) => true, (object p) =>
            {
                MapBoundaryPolyLineViewModel.AddEditingComponent();
            });
        }

        /// <summary>
        /// Builds a fresh list on each call, in this order: track point items, candidate tracks,
        /// component tracks, select-all and paste, then the undo items. Groups are split by
        /// separators.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> ProvideMenuItems()
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            list.AddRange((System.Collections.Generic.IEnumerable<object>)TrackPointDisplayVm.GetContextMenuItems());
            // A separator is added only when track point items exist, so the menu never opens with
            // a separator.
            if (list.Count > 0)
            {
                list.Add(new System.Windows.Controls.Separator());
            }
            var source = new System.Windows.Controls.MenuItem
            {
                Header = LocalizedStrings.Get(303857827),
                Icon = new System.Windows.Controls.Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(LocalizedStrings.Get(303857999))),
                    Height = 16.0,
                    Width = 16.0,
                    IsEnabled = ProjectViewModel.CandidateTracks.Count > 0
                }
            };
            // Each menu item gets its own handler object holding the candidate and the owner. That
            // way each item's RelayCommand adds exactly its own track.
            foreach (LorroZo.ViewModels.ProjectViewModel.CandidateTrack candidateTrack in ProjectViewModel.CandidateTracks)
            {
                var handler = new ProjectMapViewModel.CandidateTrackMenuHandler();
                handler.owner = this;
                handler.Candidate = candidateTrack;
                source.Items.Add(new System.Windows.Controls.MenuItem
                {
                    Header = handler.Candidate.Track.Name,
                    Background = new System.Windows.Media.SolidColorBrush
                    {
                        Color = ((handler.Candidate.TrackOverlapStatus == LorroZo.ViewModels.ProjectViewModel.CandidateTrack.eTrackOverlapStatus.NoOverlap) ? System.Windows.Media.Colors.LightGreen : System.Windows.Media.Colors.Orange),
                        Opacity = 0.7
                    },
                    Command = new RelayCommand(new System.Action<object>(handler.ExecuteAddCandidateTrack)),
                    Icon = new System.Windows.Controls.Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(LocalizedStrings.Get(303857934))),
                        Height = 16.0,
                        Width = 16.0
                    }
                });
            }
            // The submenu is disabled when no candidate tracks exist.
            source.IsEnabled = (source.Items.Count > 0);
            list.Add(source);
            var menuItem = new System.Windows.Controls.MenuItem
            {
                Header = LocalizedStrings.Get(303857670),
                Icon = new System.Windows.Controls.Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(LocalizedStrings.Get(303858118))),
                    Height = 16.0,
                    Width = 16.0,
                    IsEnabled = (ProjectViewModel.ComponentTracks.Count > 0)
                }
            };
            // Same pattern for the project's component tracks, without the overlap colouring. Each
            // item runs ProjectTrackRemoval through the undo manager.
            foreach (LorroZo.ViewModels.ProjectViewModel.ComponentTrack componentTrack in ProjectViewModel.ComponentTracks)
            {
                var handler = new ProjectMapViewModel.ComponentTrackMenuHandler();
                handler.owner = this;
                handler.componentTrack = componentTrack;
                menuItem.Items.Add(new System.Windows.Controls.MenuItem
                {
                    Header = handler.componentTrack.Track.Name,
                    Command = new RelayCommand(new System.Action<object>(handler.ExecuteAddComponentTrack)),
                    Icon = new System.Windows.Controls.Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(LocalizedStrings.Get(303857934))),
                        Height = 16.0,
                        Width = 16.0
                    }
                });
            }
            menuItem.IsEnabled = (menuItem.Items.Count > 0);
            list.Add(menuItem);
            list.Add(new System.Windows.Controls.Separator());
            list.Add(CommandIconCatalog.CreateMenuItem(System.Windows.Input.ApplicationCommands.SelectAll, null));
            list.Add(CommandIconCatalog.CreateMenuItem(System.Windows.Input.ApplicationCommands.Paste, null));
            list.Add(new System.Windows.Controls.Separator());
            // Undo and redo entries come from the shared undo manager.
            list.AddRange((System.Collections.Generic.IEnumerable<object>)UndoManager.CreateMenuItems());
            return list;
        }

        /// <summary>
        /// Never returns null: the first read creates an empty collection. Assigning through the
        /// internal setter raises a change notification.
        /// </summary>
        public NotifyingCollection<NamedRecord> Assets
        {
            get
            {
                return this.assets ?? (this.assets = new NotifyingCollection<NamedRecord>());
            }
            internal set
            {
                this.assets = value;
                OnPropertyChanged(LocalizedStrings.Get(303858074));
            }
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get
            {
                return this.waypointViewModelManager;
            }
        }
        public UndoRedoManager UndoManager
        {
            get
            {
                return this.undoManager;
            }
            private set
            {
                this.undoManager = value;
            }
        }
        public TrackPointsViewModel TrackPointDisplayVm
        {
            get
            {
                return this.trackPointDisplayVm;
            }
        }
        public MapLayerListController MapLayerViewModelDisplayManager
        {
            get
            {
                return this.mapLayerViewModelDisplayManager;
            }
        }
        public LorroZo.ViewModels.ProjectLayers.MapBoundaryMapLayerViewModel MapBoundaryPolyLineViewModel
        {
            get
            {
                return this.mapBoundaryPolyLineViewModel;
            }
        }
        public MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent> MapBoundaryPolygonsViewModel
        {
            get
            {
                return this.mapBoundaryPolygonsViewModel;
            }
        }
        public LorroZo.ViewModels.ProjectLayers.SpotDepthLayerViewModel SpotDepthsViewModel
        {
            get
            {
                return this.spotDepthsViewModel;
            }
        }
        public System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Polygon> MapBoundaryPolygons
        {
            get
            {
                return mapBoundaryPolygons;
            }
            private set
            {
                mapBoundaryPolygons = value;
            }
        }
        public CommandSink CommandSink
        {
            get
            {
                return this.commandSink;
            }
        }
        public GpsDepthTrackDropHandler DropHandler
        {
            get
            {
                return this.dropHandler;
            }
        }
        /// <summary>
        /// A new RelayCommand is built on every read. Its can-execute re-reads CanEditSpotDepths
        /// each time it is queried.
        /// </summary>
        public System.Windows.Input.ICommand EditSpotDepthsCommand
        {
            get
            {
                return new RelayCommand(new System.Action<object>(ExecuteEditSpotDepths), (object a) => CanEditSpotDepths);
            }
        }

        /// <summary>
        /// Switches the project to the composite-track view before entering spot-depth editing,
        /// which also changes the mouse mode to Draw.
        /// </summary>
        public void BeginSpotDepthEditing()
        {
            ProjectViewModel.ProjectView = LorroZo.ViewModels.eProjectView.CompositeTrack;
            EditingSpotDepths = true;
        }
        public System.Windows.Input.ICommand CancelSpotDepthEditingCommand
        {
            get
            {
                return new RelayCommand(new System.Action<object>(ExecuteCancelSpotDepthEditing));
            }
        }

        /// <summary>
        /// Discards pending spot-depth edits in the layer first, then leaves editing, which
        /// restores the saved mouse mode.
        /// </summary>
        public void CancelSpotDepthEditing()
        {
            SpotDepthsViewModel.CancelEditing();
            EditingSpotDepths = false;
        }
        public System.Windows.Input.ICommand CommitSpotDepthEditingCommand
        {
            get
            {
                return new RelayCommand(delegate (object a)
                {
                    CommitSpotDepthEditing();
                });
            }
        }

        /// <summary>
        /// Commits the spot-depth components before leaving editing mode, and so before the mouse
        /// mode is restored.
        /// </summary>
        public void CommitSpotDepthEditing()
        {
            SpotDepthsViewModel.CommitEditingComponents();
            EditingSpotDepths = false;
        }
        /// <summary>
        /// False while spot depths are already being edited or while the layer controller reports
        /// an edit in progress.
        /// </summary>
        public bool CanEditSpotDepths
        {
            get
            {
                return !EditingSpotDepths && !MapLayerViewModelDisplayManager.IsEditing;
            }
        }
        /// <summary>
        /// Returns the same object as SpotDepthsViewModel; DeleteSelection uses this name.
        /// </summary>
        public LorroZo.ViewModels.ProjectLayers.SpotDepthLayerViewModel ActiveSpotDepthsViewModel
        {
            get
            {
                return SpotDepthsViewModel;
            }
        }
        /// <summary>
        /// The getter reads the spot-depth layer's state. The setter saves the current mouse mode
        /// and switches to Draw when turning on, and restores the saved mode when turning off.
        /// IsEditing and IsInserting always follow the same value, and the change notification is
        /// raised afterwards.
        /// </summary>
        public bool EditingSpotDepths
        {
            get
            {
                return this.SpotDepthsViewModel.IsEditing;
            }
            set
            {
                if (value)
                {
                    previousMouseMode = this.VisualProvider.VisualPlotterMouseMode;
                    this.VisualProvider.VisualPlotterMouseMode = LorroZo.ViewModels.eVisualPlotterMouseMode.Draw;
                }
                else
                {
                    this.VisualProvider.VisualPlotterMouseMode = previousMouseMode;
                }
                this.SpotDepthsViewModel.IsEditing = value;
                this.SpotDepthsViewModel.IsInserting = value;
                this.OnPropertyChanged(LocalizedStrings.Get(303858071));
            }
        }

        /// <summary>
        /// Geometry editing is allowed only when the selected asset is a ComponentViewModel.
        /// </summary>
        private bool CanEditGeometry()
        {
            return this.VisualProvider.SelectionManager.SelectedAsset is ComponentViewModel;
        }
        /// <summary>
        /// A selected SpotDepthMapItem edits itself. Any other selection is handed to the boundary
        /// layer's EditComponent.
        /// </summary>
        private void EditGeometry()
        {
            if (this.VisualProvider.SelectionManager.SelectedAsset is SpotDepthMapItem)
            {
                ((SpotDepthMapItem)this.VisualProvider.SelectionManager.SelectedAsset).Edit();
            }
            else
            {
                this.MapBoundaryPolyLineViewModel.EditComponent();
            }
        }
        /// <summary>
        /// Any selected asset enables delete. With no selected asset, delete depends on selected
        /// track points, and a missing track point view model gives false.
        /// </summary>
        private bool CanDelete()
        {
            if (this.VisualProvider.SelectionManager.SelectedAsset == null)
            {
                return this.TrackPointDisplayVm?.CanDeleteSelectedTrackpoints() ?? false;
            }
            return true;
        }
        /// <summary>
        /// The checks are not exclusive: boundary components, spot depths and a selected editing
        /// point are each handled if present. Waypoint deletion and DeleteCurrentTrackPoint are
        /// called every time, whatever is selected.
        /// </summary>
        private void DeleteSelection()
        {
            if (MapBoundaryPolyLineViewModel.ComponentSelected)
            {
                MapBoundaryPolyLineViewModel.DeleteSelectedComponents();
            }
            if (ActiveSpotDepthsViewModel.ComponentSelected)
            {
                ActiveSpotDepthsViewModel.DeleteSelectedComponents();
            }
            if (MapLayerViewModelDisplayManager.HasSelectedEditingPoint())
            {
                MapLayerViewModelDisplayManager.EndPointEdit();
            }
            WaypointViewModelManager.DeleteWaypoints(VisualProvider.SelectionManager.GetSelectedWaypoints());
            TrackPointDisplayVm.DeleteCurrentTrackPoint();
        }
        /// <summary>
        /// Clears the land-area layer, then recomputes it from the model's boundaries. With no
        /// boundaries, MapBoundaryPolygons becomes either the defined map range as a single polygon
        /// or an empty list, and the layer is left empty. Otherwise the include boundaries are
        /// clipped against the exclude ones and the defined range. The inverse of that result is
        /// what the layer shows.
        /// </summary>
        public void RefreshMapBoundaryPolygons()
        {
            MapBoundaryPolygonsViewModel.ClearComponents();
            if (ProjectViewModel.Model.GetMapBoundaries().Count == 0)
            {
                if (ProjectViewModel.Model.DefinedMapRange != null)
                {
                    MapBoundaryPolygons = new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Polygon>
                    {
                        new LorroZo.Core.Geo.Geometry.Polygon(new LorroZo.Core.Geo.Geometry.PolyLine(ProjectViewModel.Model.DefinedMapRange.Points), null)
                    };
                    return;
                }
                MapBoundaryPolygons = new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Polygon>();
            }
            else
            {
                // Only boundaries marked IsBoundary take part. For example, A (Include, boundary),
                // B (Exclude, boundary) and C (Include, not a boundary) give include list [A] and
                // exclude list [B]; C is ignored. The selector delegate is created on first use
                // and reused after that.
                System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> list = System.Linq.Enumerable.ToList<LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.Select<LorroZo.Models.MapBoundary, LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.Where<LorroZo.Models.MapBoundary>(ProjectViewModel.Model.GetMapBoundaries(), (LorroZo.Models.MapBoundary a) => a.IncludeExclude == LorroZo.Models.MapBoundary.eMapBoundaryIncludeExclude.Include && a.IsBoundary), ProjectMapViewModel.DelegateCache.PolyLineSelector ?? (ProjectMapViewModel.DelegateCache.PolyLineSelector = new System.Func<LorroZo.Models.MapBoundary, LorroZo.Core.Geo.Geometry.PolyLine>(ProjectMapViewModel.DelegateCache.Instance.SelectPolyLine))));
                System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> list2 = System.Linq.Enumerable.ToList<LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.Select<LorroZo.Models.MapBoundary, LorroZo.Core.Geo.Geometry.PolyLine>(System.Linq.Enumerable.Where<LorroZo.Models.MapBoundary>(ProjectViewModel.Model.GetMapBoundaries(), (LorroZo.Models.MapBoundary a) => a.IncludeExclude == LorroZo.Models.MapBoundary.eMapBoundaryIncludeExclude.Exclude && a.IsBoundary), (LorroZo.Models.MapBoundary a) => a.PolyLine));
                // When the model has no defined map range, the ?. passes null as the clipping
                // outline.
                MapBoundaryPolygons = LorroZo.Core.Geo.Operations.PolygonOperations.ClipPolygonsToPolygon(list, list2, ProjectViewModel.Model.DefinedMapRange?.Points);
                // Inverts the clipped polygons against the defined range. The display shows this
                // inverted set, while MapBoundaryPolygons keeps the clipped one.
                System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.Polygon> clippedPolygons = LorroZo.Core.Geo.Operations.PolygonOperations.InvertPolygons(MapBoundaryPolygons, ProjectViewModel.Model.DefinedMapRange);
                // If inversion returns null, AddComponents receives null. Otherwise each polygon
                // is wrapped in a new component with its own fresh LineStyle2.
                MapBoundaryPolygonsViewModel.AddComponents(clippedPolygons == null ? null : System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(clippedPolygons, ProjectMapViewModel.DelegateCache.PolygonComponentFactory ?? (ProjectMapViewModel.DelegateCache.PolygonComponentFactory = new System.Func<LorroZo.Core.Geo.Geometry.Polygon, LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>(ProjectMapViewModel.DelegateCache.Instance.CreatePolygonComponent)))));
            }
        }
        public LorroZo.ViewModels.ProjectViewModel ProjectViewModel
        {
            get
            {
                return this.projectViewModel;
            }
        }
        public LorroZo.Models.Project Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }
        public override string ImageSource
        {
            get
            {
                return LocalizedStrings.Get(303858111);
            }
        }
        /// <summary>
        /// Always reports the model's name; assigned values are ignored.
        /// </summary>
        public override string Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
            }
        }
        /// <summary>
        /// Re-raises only four specific model property names, under the same names, so bindings
        /// made against this view model update as well. All other model changes are dropped.
        /// </summary>
        public void OnModelPropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs d)
        {
            string propertyName = d.PropertyName;
            if (propertyName == LocalizedStrings.Get(303940424) || propertyName == LocalizedStrings.Get(303927280) || propertyName == LocalizedStrings.Get(303927171) || propertyName == LocalizedStrings.Get(303955362))
            {
                OnPropertyChanged(d.PropertyName);
            }
        }
        /// <summary>
        /// Removed tracks are taken out of Assets before new ones are added, so a replace, which
        /// carries both lists, ends with the new track present. The regenerate button state is
        /// refreshed after every change.
        /// </summary>
        public void OnComponentTracksChanged(object a, System.Collections.Specialized.NotifyCollectionChangedEventArgs d)
        {
            if (d.OldItems != null)
            {
                foreach (LorroZo.Models.GPSDepthTrack gPSDepthTrack in d.OldItems)
                {
                    Assets.Remove(gPSDepthTrack);
                }
            }
            if (d.NewItems != null)
            {
                foreach (LorroZo.Models.GPSDepthTrack gPSDepthTrack in d.NewItems)
                {
                    Assets.Add(gPSDepthTrack);
                }
            }
            ProjectViewModel.UpdateRegenerateButtonAttributes();
        }
        /// <summary>
        /// The change notification is raised before the mode changes. Turning on switches to the
        /// composite-track view and pushes DefineMap mode. Turning off pops only when DefineMap is
        /// the current mode, so a different mode pushed on top is never popped by mistake.
        /// </summary>
        public bool DefineMapArea
        {
            get
            {
                return this.defineMapArea;
            }
            set
            {
                this.defineMapArea = value;
                this.OnPropertyChanged(LocalizedStrings.Get(303865456));
                if (value)
                {
                    ProjectViewModel.ProjectView = LorroZo.ViewModels.eProjectView.CompositeTrack;
                    this.VisualProvider.PushMouseMode(LorroZo.ViewModels.eVisualPlotterMouseMode.DefineMap);
                    return;
                }
                if (this.VisualProvider.VisualPlotterMouseMode == LorroZo.ViewModels.eVisualPlotterMouseMode.DefineMap)
                {
                    this.VisualProvider.PopMouseMode();
                }
            }
        }
        /// <summary>
        /// A selection box change on the plotter in DefineMap mode becomes the defined map range extent.
        /// </summary>
        private void OnVisualSelectionChanged(object a, ExtentChangedEventArgs d)
        {
            if (this.VisualProvider.VisualPlotterMouseMode == LorroZo.ViewModels.eVisualPlotterMouseMode.DefineMap)
            {
                ProjectViewModel.DefinedMapRangeViewModel.LoadExtent(d.extent);
            }
        }
        /// <summary>
        /// True when any boundary is marked Include, whether or not IsBoundary is set. This differs
        /// from the filter in RefreshMapBoundaryPolygons.
        /// </summary>
        public bool HasShoreline
        {
            get
            {
                return System.Linq.Enumerable.Any<LorroZo.Models.MapBoundary>(Model.GetMapBoundaries(), ProjectMapViewModel.DelegateCache.HasShorelinePredicate ?? (ProjectMapViewModel.DelegateCache.HasShorelinePredicate = new System.Func<LorroZo.Models.MapBoundary, bool>(ProjectMapViewModel.DelegateCache.Instance.IsIncludedBoundary)));
            }
        }
        /// <summary>
        /// Combines the model's own extent with the extent of every map boundary, so the result
        /// also covers boundaries that lie outside the project data.
        /// </summary>
        public LorroZo.Core.Geo.Geometry.GeographicExtent Extent
        {
            get
            {
                System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.IGeographicExtentProvider> list = new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.IGeographicExtentProvider>
                {
                    (LorroZo.Core.Geo.Geometry.IGeographicExtentProvider)Model
                };
                list.AddRange(Model.GetMapBoundaries());
                return new LorroZo.Core.Geo.Geometry.CompositeGeographicExtent(list).Extent;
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
        /// <summary>
        /// This and the single-component handler below do the same work: rebuild the polygons and
        /// flag that the project needs regenerating.
        /// </summary>
        private void OnMapLayerComponentsChanged(object a, ItemListEventArgs d)
        {
            RefreshMapBoundaryPolygons();
            ProjectViewModel.RegeneratePending = true;
        }
        private void OnMapLayerComponentChanged(object a, ComponentEventArgs d)
        {
            RefreshMapBoundaryPolygons();
            ProjectViewModel.RegeneratePending = true;
        }
        private bool CanExecuteDelete(object a)
        {
            return CanDelete();
        }
        private void ExecutePaste(object a)
        {
            MapBoundaryPolyLineViewModel.PasteComponents();
        }
        private bool CanExecuteUndo(object a)
        {
            return UndoManager.CanUndo();
        }
        private void ExecuteUndo(object a)
        {
            UndoManager.Undo();
        }
        private bool CanExecuteRedo(object a)
        {
            return UndoManager.CanRedo();
        }
        private void ExecuteCopy(object a)
        {
            MapBoundaryPolyLineViewModel.CopySelectedComponents();
        }
        private bool CanExecuteCut(object a)
        {
            return MapBoundaryPolyLineViewModel.ComponentsSelected();
        }
        private void ExecuteCut(object a)
        {
            MapBoundaryPolyLineViewModel.CutSelectedComponents();
        }
        private bool CanExecuteEditGeometry(object a)
        {
            return CanEditGeometry();
        }
        private void ExecuteEditGeometry(object a)
        {
            EditGeometry();
        }
        /// <summary>
        /// Enabled only when a track point is selected; a missing track point view model gives
        /// false.
        /// </summary>
        private bool CanExecuteEdit(object a)
        {
            return this.TrackPointDisplayVm?.SelectedTrackPoint != null;
        }
        private void ExecuteEdit(object a)
        {
            this.TrackPointDisplayVm?.OpenTrackPointInPane(this.TrackPointDisplayVm?.SelectedTrackPoint);
        }
        private void ExecuteCancelEdit(object a)
        {
            MapBoundaryPolyLineViewModel.CancelEditingComponent();
        }
        private bool CanExecuteCommitEdit(object a)
        {
            return MapBoundaryPolyLineViewModel.IsEditingComponent;
        }
        private void ExecuteCommitEdit(object a)
        {
            MapBoundaryPolyLineViewModel.CommitEditingComponent();
        }
        private void ExecuteEditSpotDepths(object a)
        {
            BeginSpotDepthEditing();
        }
        private void ExecuteCancelSpotDepthEditing(object a)
        {
            CancelSpotDepthEditing();
        }

        /// <summary>
        /// Adds its candidate's track to the model through a TrackCommand run by the owner's undo
        /// manager, so the addition can be undone.
        /// </summary>
        private sealed class CandidateTrackMenuHandler
        {
            public LorroZo.ViewModels.ProjectViewModel.CandidateTrack Candidate;
            public ProjectMapViewModel owner;
            public CandidateTrackMenuHandler()
            {
            }
            internal void ExecuteAddCandidateTrack(object a)
            {
                owner.UndoManager.Execute(new TrackCommand(owner.Model, new System.Collections.Generic.List<LorroZo.Models.GPSDepthTrack>
            {
                Candidate.Track
            }));
            }
        }
        /// <summary>
        /// Runs a ProjectTrackRemoval for its component track through the owner's undo manager, so
        /// the step can be undone.
        /// </summary>
        private sealed class ComponentTrackMenuHandler
        {
            public LorroZo.ViewModels.ProjectViewModel.ComponentTrack componentTrack;
            public ProjectMapViewModel owner;
            public ComponentTrackMenuHandler()
            {
            }
            internal void ExecuteAddComponentTrack(object a)
            {
                owner.UndoManager.Execute(new ProjectTrackRemoval(owner.Model, componentTrack.Track));
            }
        }
        /// <summary>
        /// Holds stateless delegates for the LINQ calls above. The static fields are filled at the
        /// call sites with ?? on first use and shared by every ProjectMapViewModel.
        /// </summary>
        [System.Serializable]
        private sealed class DelegateCache
        {
            public static readonly ProjectMapViewModel.DelegateCache Instance = new ProjectMapViewModel.DelegateCache();
            public static System.Func<LorroZo.Models.MapBoundary, LorroZo.Core.Geo.Geometry.PolyLine> PolyLineSelector;
            public static System.Func<LorroZo.Core.Geo.Geometry.Polygon, LorroZo.Models.ProjectLayers.PolygonMapLayerComponent> PolygonComponentFactory;
            public static System.Func<LorroZo.Models.MapBoundary, bool> HasShorelinePredicate;
            public DelegateCache()
            {
            }
            internal LorroZo.Core.Geo.Geometry.PolyLine SelectPolyLine(LorroZo.Models.MapBoundary a)
            {
                return a.PolyLine;
            }
            internal LorroZo.Models.ProjectLayers.PolygonMapLayerComponent CreatePolygonComponent(LorroZo.Core.Geo.Geometry.Polygon a)
            {
                // Each polygon gets a new, empty LineStyle2 rather than sharing one style object.
                return new LorroZo.Models.ProjectLayers.PolygonMapLayerComponent(a, new LineStyle2(null));
            }
            /// <summary>
            /// Checks only Include. HasShoreline relies on this and ignores IsBoundary.
            /// </summary>
            internal bool IsIncludedBoundary(LorroZo.Models.MapBoundary a)
            {
                return a.IncludeExclude == LorroZo.Models.MapBoundary.eMapBoundaryIncludeExclude.Include;
            }
        }
    }
}

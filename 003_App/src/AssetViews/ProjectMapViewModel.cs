/*
 * Builds and runs the layered map view for one project. It creates a plot layer collection and a
 * geo plotter visual provider, then registers land-area polygon, shoreline boundary, spot depth,
 * track point, project track and waypoint layers with them. Whenever the shoreline layer reports a
 * change to its components, the land-area polygons are rebuilt and the project is flagged for
 * regeneration. Weak listeners forward selected model property changes and mirror the model's
 * component tracks into Assets. Edit commands go through a CommandSink to the layer they affect,
 * and mouse modes are switched for spot depth editing and for defining the map area.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.Files;
using LorroZo.Models.ProjectLayers;
using LorroZo.RoutedCommands;
using LorroZo.UserControls;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ProjectLayers;

namespace AssetViews
{
    /// <summary>
    /// Serves as the IMenuProvider through ProvideMenuItems and as the ICommandHost through the
    /// CommandSink filled in the constructor.
    /// </summary>
    public sealed class ProjectMapViewModel : LayerViewModel, IMenuProvider, ICommandHost
    {
        /// <summary>
        /// Backing store for Assets, which creates it on first read. Writing this public field
        /// directly skips the change notice that the Assets setter raises.
        /// </summary>
        public AssetCollection<ExportableItem> AssetStore;
        private PlotLayerCollection _plotLayers;
        private readonly WaypointLayerViewModel _waypointViewModelManager;
        /// <summary>
        /// The weak event managers hold these listeners only weakly, so keeping them in fields ties
        /// their lifetime to this view model. Without the fields the lambdas could be collected and
        /// forwarding would stop.
        /// </summary>
        protected readonly WeakEventListener<NotifyCollectionChangedEventArgs> AssetsListener;
        protected readonly WeakEventListener<ComponentChangedEventArgs> ComponentChangedListener;
        protected readonly WeakEventListener<PropertyChangedEventArgs> PropertyChangedListener;
        private readonly TrackPointDisplayViewModel _trackPointDisplayVm;
        private readonly MapLayerDisplayManager _layerDisplayManager;
        private readonly MapBoundaryMapLayerViewModel _mapBoundaryMapLayerViewModel;
        private readonly MapLayerCollectionViewModel<PolygonMapLayerComponent> m_RegionBoundaryPolygonsViewModel;
        private readonly SpotDepthLayerViewModel m_SpotDepthLayerViewModel;
        private readonly CommandSink _commandSink;
        private readonly MapDropHandler _dropHandler;
        /// <summary>
        /// Saved when spot depth editing starts and restored when it ends. It keeps the enum
        /// default until EditingSpotDepths is first set to true.
        /// </summary>
        private eVisualPlotterMouseMode _mouseModeToResume;
        private readonly ProjectViewModel m_ProjectViewModel;

        /// <summary>
        /// The order of construction matters. VisualProvider must exist before the display manager,
        /// the display manager before the layer view models that take it, and both boundary layers
        /// before RebuildMapBoundaryPolygons runs.
        /// </summary>
        public ProjectMapViewModel(ProjectViewModel projectViewModel)
        {
            _dropHandler = new MapDropHandler(this);
            m_ProjectViewModel = projectViewModel;
            Model = projectViewModel.Model;
            // The same UndoManager instance is later passed to the display manager and the track
            // point view model, so the Undo and Redo commands act on one manager.
            UndoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager());
            _plotLayers = new PlotLayerCollection();
            VisualProvider = new GeoPlotterVisualProvider(_plotLayers, true, 2, false, default(Color?), true, false)
            {
                ShowGenerateMap = true,
                ShowDraw = true,
                ShowCrop = true,
                ContextMenuGenerator = new ContextMenuFactory(this)
            };
            // Built from the provider's SelectionManager and the shared UndoManager. Every layer
            // view model below is registered here, and Delete and CanEditSpotDepths query it.
            _layerDisplayManager = new MapLayerDisplayManager(VisualProvider, _plotLayers, VisualProvider.SelectionManager, UndoManager, null);

            // The land-area layer is filled dark goldenrod and shown at 0.3 opacity. It starts
            // with no components, and RebuildMapBoundaryPolygons fills it.
            var landStyle = new LayerStyle(null);
            landStyle.SetFillColor(new ColorSetting(Colors.DarkGoldenrod));
            m_RegionBoundaryPolygonsViewModel = new MapLayerCollectionViewModel<PolygonMapLayerComponent>(
                new PolygonLayerSettings(landStyle, ResourceStrings.Get(907084353), MapLayer.eProjectMapLayerType.LandArea, true,
                    (IEnumerable<PolygonMapLayerComponent>)null, true, 1f),
                null, MapLayerViewModelDisplayManager, false)
            {
                Opacity = 0.3f
            };
            MapLayerViewModelDisplayManager.AddLayerViewModel(m_RegionBoundaryPolygonsViewModel);

            var shorelineStyle = new LayerStyle(null);
            shorelineStyle.SetLineColor(new ColorSetting(Colors.Black));
            shorelineStyle.LineWidth = 2;
            _mapBoundaryMapLayerViewModel = new MapBoundaryMapLayerViewModel(
                new BoundaryLayerSettings(shorelineStyle, ResourceStrings.Get(907084324), MapLayer.eProjectMapLayerType.Shoreline, true,
                    (IEnumerable<MapBoundary>)projectViewModel.Model.GetMapBoundaries(), true, 1f),
                null, MapLayerViewModelDisplayManager, this)
            {
                IsEditing = true,
                IsVisible = true
            };
            MapLayerViewModelDisplayManager.AddLayerViewModel(_mapBoundaryMapLayerViewModel);

            // Any change to the shoreline components, whether a change to the set or to one
            // component, sends control through the rebuild handlers at the end of the class.
            MapBoundaryPolyLineViewModel.MapLayerComponentsChanged += Boundary_MapLayerComponentsChanged;
            MapBoundaryPolyLineViewModel.MapLayerComponentChanged += Boundary_MapLayerComponentChanged;

            // The hardness manager is passed with an `as` cast, so the track point view model
            // receives null if that manager is not a HardnessSource.
            _trackPointDisplayVm = new TrackPointDisplayViewModel(Model.CompositeTrack, UndoManager, VisualProvider,
                TrackPalettes.DefaultTrackPalette, _plotLayers, projectViewModel,
                projectViewModel.hardness_manager_view_model.hardness_manager as HardnessSource)
            {
                hardness_manager_view_model = projectViewModel.hardness_manager_view_model
            };
            _plotLayers.AddLayer(1500, TrackPointDisplayVm.visual_asset_collection_trackpoints);

            // Components are loaded before the spot depth view model is created, so the view model
            // starts with them present. The load runs only when the layer reports that it needs
            // one.
            if (Model.SpotDepthsLayer.RequiresComponentLoad)
            {
                Model.SpotDepthsLayer.LoadComponents();
            }
            // Spot depth editing starts off; EditingSpotDepths turns it on and off later.
            m_SpotDepthLayerViewModel = new SpotDepthLayerViewModel(Model.SpotDepthsLayer, null, MapLayerViewModelDisplayManager, this)
            {
                IsEditing = false
            };
            MapLayerViewModelDisplayManager.AddLayerViewModel(m_SpotDepthLayerViewModel);

            // Project tracks are added under key 2000, above the track points at 1500. Waypoints
            // follow under 4000.
            _plotLayers.AddLayer(2000, new ProjectTrackSource(projectViewModel));
            _waypointViewModelManager = new WaypointLayerViewModel(_plotLayers, 4000, VisualProvider.SelectionManager, false);
            // This assignment must come after the waypoint manager exists, and before pin drops
            // are wired to that manager on the lines below.
            VisualProvider.SelectionManager.WaypointViewModelManager = WaypointViewModelManager;

            // Selection changes and completed selections drive the define-map handling further
            // down. Dropped pins go straight to the waypoint manager.
            VisualProvider.GeoPlotterVisualSelectionComplete += VisualProvider_GeoPlotterVisualSelectionComplete;
            VisualProvider.GeoPlotterVisualSelectionChanged += VisualProvider_GeoPlotterVisualSelectionChanged;
            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.OnPinDropped;

            // Only four model property names are passed on, re-raised under the same name so that
            // bindings to this view model refresh. The empty string in the AddListener call
            // subscribes to every property of the model.
            PropertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>((sender, e) =>
            {
                if (e.PropertyName == ResourceStrings.Get(907035122) || e.PropertyName == ResourceStrings.Get(907021642) ||
                    e.PropertyName == ResourceStrings.Get(907021625) || e.PropertyName == ResourceStrings.Get(907050776))
                {
                    OnPropertyChanged(e.PropertyName);
                }
            });
            PropertyChangedEventManager.AddListener(Model, PropertyChangedListener, string.Empty);

            // Mirrors Model.ComponentTracks into Assets. Removals run before additions, so a
            // Replace event swaps the item. Each item is cast to GPSDepthTrack, and an item of any
            // other type throws.
            AssetsListener = new WeakEventListener<NotifyCollectionChangedEventArgs>((sender, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (GPSDepthTrack track in e.OldItems)
                        Assets.Remove(track);
                }
                if (e.NewItems != null)
                {
                    foreach (GPSDepthTrack track in e.NewItems)
                        Assets.Add(track);
                }
                ProjectViewModel.UpdateRegenerateButtonAttributes();
            });
            CollectionChangedEventManager.AddListener(Model.ComponentTracks, AssetsListener);

            // Fills MapBoundaryPolygons and the land-area layer for the first time, once both
            // boundary layers exist.
            RebuildMapBoundaryPolygons();

            // Delete ignores its argument. SelectAll is enabled only while the shoreline layer has
            // components. Edit opens the selected track point. CancelEdit and CommitEdit apply
            // only while a shoreline component is being edited. New is always enabled and starts a
            // new shoreline component.
            _commandSink = new CommandSink();
            CommandSink.Register(ApplicationCommands.Delete, CanDelete, a => Delete());
            CommandSink.Register(ApplicationCommands.Paste, CanPaste, Paste);
            CommandSink.Register(ApplicationCommands.Undo, CanUndo, Undo);
            CommandSink.Register(ApplicationCommands.Redo, CanRedo, Redo);
            CommandSink.Register(ApplicationCommands.Copy, CanCopy, Copy);
            CommandSink.Register(ApplicationCommands.Cut, CanCut, Cut);
            CommandSink.Register(ApplicationCommands.SelectAll,
                a => MapBoundaryPolyLineViewModel.ViewModelComponents.Any(), SelectAll);
            CommandSink.Register(RoutedUICommands.EditGeometry, CanEditGeometry, EditGeometry);
            CommandSink.Register(RoutedUICommands.Edit, CanEditTrack,
                a => TrackPointDisplayVm?.EditTrackPoint(TrackPointDisplayVm?.SelectedTrackPoint));
            CommandSink.Register(RoutedUICommands.CancelEdit,
                a => MapBoundaryPolyLineViewModel.IsEditingComponent,
                a => MapBoundaryPolyLineViewModel.CancelEditingComponent());
            CommandSink.Register(RoutedUICommands.CommitEdit, CanCommitEdit, CommitEdit);
            CommandSink.Register(ApplicationCommands.New, a => true, NewForm);
        }

        /// <summary>
        /// Created lazily, so a read never returns null unless the field was set to null directly.
        /// </summary>
        public AssetCollection<ExportableItem> Assets
        {
            get => AssetStore ?? (AssetStore = new AssetCollection<ExportableItem>());
            internal set
            {
                AssetStore = value;
                OnPropertyChanged();
            }
        }
        public WaypointLayerViewModel WaypointViewModelManager => _waypointViewModelManager;
        public UndoRedoManager UndoManager { get; private set; }
        public TrackPointDisplayViewModel TrackPointDisplayVm => _trackPointDisplayVm;
        public MapLayerDisplayManager MapLayerViewModelDisplayManager => _layerDisplayManager;
        public MapBoundaryMapLayerViewModel MapBoundaryPolyLineViewModel => _mapBoundaryMapLayerViewModel;
        public MapLayerCollectionViewModel<PolygonMapLayerComponent> MapBoundaryPolygonsViewModel => m_RegionBoundaryPolygonsViewModel;
        public SpotDepthLayerViewModel SpotDepthsViewModel => m_SpotDepthLayerViewModel;
        /// <summary>
        /// Assigned on every path of RebuildMapBoundaryPolygons, which the constructor calls.
        /// </summary>
        public List<Polygon> MapBoundaryPolygons { get; private set; }

        public CommandSink CommandSink => _commandSink;
        public MapDropHandler DropHandler => _dropHandler;

        /// <summary>
        /// A new RelayCommand is built on each read. It can run only while CanEditSpotDepths holds.
        /// </summary>
        public ICommand EditSpotDepthsCommand => new RelayCommand((a) =>
            {
                EnterSpotDepthEditing();
            },
            (a) => CanEditSpotDepths);


        /// <summary>
        /// Switches the project to the composite track view before editing is turned on.
        /// </summary>
        public void EnterSpotDepthEditing()
        {
            ProjectViewModel.ProjectView = eProjectView.CompositeTrack;
            EditingSpotDepths = true;
        }
        public ICommand CancelSpotDepthEditingCommand => new RelayCommand((a) =>
        {
            CancelSpotDepthEditing();
        });

        /// <summary>
        /// Pending spot depth changes are dropped first. Turning editing off then restores the
        /// saved mouse mode.
        /// </summary>
        public void CancelSpotDepthEditing()
        {
            SpotDepthsViewModel.CancelEditing();
            EditingSpotDepths = false;
        }

        public ICommand CommitSpotDepthEditingCommand => new RelayCommand((a) =>
        {
            CommitSpotDepthEditing();
        });

        /// <summary>
        /// Pending spot depth changes are kept first, then editing is turned off and the saved
        /// mouse mode is restored.
        /// </summary>
        public void CommitSpotDepthEditing()
        {
            SpotDepthsViewModel.CommitEditingComponents();
            EditingSpotDepths = false;
        }

        /// <summary>
        /// Blocked while spot depths are already being edited or while the display manager reports
        /// any editing.
        /// </summary>
        public bool CanEditSpotDepths => !EditingSpotDepths && !MapLayerViewModelDisplayManager.IsEditing;

        public SpotDepthLayerViewModel ActiveSpotDepthsViewModel => SpotDepthsViewModel;

        /// <summary>
        /// Has no field of its own; the getter reads the spot depth view model. For example, if the
        /// mouse mode is Select, setting true saves Select and switches to Draw, and setting false
        /// puts Select back. The mouse mode changes before the editing and inserting flags are set.
        /// </summary>
        public bool EditingSpotDepths
        {
            get => SpotDepthsViewModel.IsEditing;
            set
            {
                if (value)
                {
                    _mouseModeToResume = VisualProvider.VisualPlotterMouseMode;
                    VisualProvider.VisualPlotterMouseMode = eVisualPlotterMouseMode.Draw;
                }
                else
                {
                    VisualProvider.VisualPlotterMouseMode = _mouseModeToResume;
                }
                SpotDepthsViewModel.IsEditing = value;
                SpotDepthsViewModel.IsInserting = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enabled only when the selected asset is a MapComponent.
        /// </summary>
        private bool CanEditGeometry(object a)
        {
            return VisualProvider.SelectionManager.SelectedAsset is MapComponent;
        }

        /// <summary>
        /// An asset that is an EditableAsset edits itself. Any other selection falls back to
        /// editing the current shoreline component.
        /// </summary>
        private void EditGeometry(object obj)
        {
            if (VisualProvider.SelectionManager.SelectedAsset is EditableAsset)
                (VisualProvider.SelectionManager.SelectedAsset as EditableAsset).Edit();
            else
                MapBoundaryPolyLineViewModel.EditComponent();
        }

        /// <summary>
        /// Any selected asset enables Delete. With none selected, the track point view model
        /// decides, and a missing one gives false.
        /// </summary>
        private bool CanDelete()
        {
            if (VisualProvider.SelectionManager.SelectedAsset == null)
                return TrackPointDisplayVm?.CanDelete() ?? false;
            return true;
        }

        /// <summary>
        /// The steps are not exclusive: each runs in turn. A single Delete therefore removes a
        /// mixed selection from the shoreline, spot depth, display manager, waypoint and track
        /// point layers together.
        /// </summary>
        private void Delete()
        {
            if (MapBoundaryPolyLineViewModel.ComponentSelected)
            {
                MapBoundaryPolyLineViewModel.DeleteSelectedComponents();
            }

            if (ActiveSpotDepthsViewModel.ComponentSelected)
            {
                ActiveSpotDepthsViewModel.DeleteSelectedComponents();
            }

            if (MapLayerViewModelDisplayManager.HasSelectedChildren())
            {
                MapLayerViewModelDisplayManager.DeleteSelectedComponents();
            }
            WaypointViewModelManager.DeleteWaypoints(VisualProvider.SelectionManager.GetSelectedWaypoints());
            TrackPointDisplayVm.DeleteSelectedTrackPoints();
        }

        /// <summary>
        /// The land-area layer is always emptied first. With no map boundaries, the result is the
        /// defined map range as one polygon, or an empty list if no range exists, and the land
        /// layer stays empty.
        /// </summary>
        public void RebuildMapBoundaryPolygons()
        {
            MapBoundaryPolygonsViewModel.RemoveAllComponents();
            if (ProjectViewModel.Model.GetMapBoundaries().Count == 0)
            {
                if (ProjectViewModel.Model.DefinedMapRange != null)
                {
                    MapBoundaryPolygons = new List<Polygon>()
                        { new Polygon(new PolyLine(ProjectViewModel.Model.DefinedMapRange.Points))};
                }
                else
                {
                    MapBoundaryPolygons = new List<Polygon>();
                }
                return; 
            }

            // Only boundaries flagged IsBoundary are used. Include ones become shorelines and
            // Exclude ones become exclusions; two Include boundaries and one Exclude give two
            // shorelines and one exclusion.
            List<PolyLine> shorelines = ProjectViewModel.Model.GetMapBoundaries().Where(a => a.IncludeExclude == 
                    MapBoundary.eMapBoundaryIncludeExclude.Include && a.IsBoundary).Select(a => a.PolyLine).ToList();

            List<PolyLine> exclusions = ProjectViewModel.Model.GetMapBoundaries().Where(
                a => a.IncludeExclude == 
                MapBoundary.eMapBoundaryIncludeExclude.Exclude && a.IsBoundary).Select(a => a.PolyLine).ToList();
            // The range points are passed as null when no map range is defined.
            MapBoundaryPolygons = PolygonBuilder.GenerateMapBoundaryPolygons(shorelines, exclusions, 
                ProjectViewModel.Model.DefinedMapRange?.Points);

            // Each resulting polygon is wrapped in its own component with a fresh default style.
            // The `?.` passes null to AddComponents if the builder returns null.
            MapBoundaryPolygonsViewModel.AddComponents(
                PolygonBuilder.GetIntersectingPolygonsAndProjectRange(MapBoundaryPolygons,
                    ProjectViewModel.Model.DefinedMapRange)?.Select(a=> new PolygonMapLayerComponent(a, new LayerStyle(null))).ToList());
        }

        public ProjectViewModel ProjectViewModel => m_ProjectViewModel;

        public Project Model { get; set; }

        public override string ImageSource => "Resources/reef_map.ico";

        /// <summary>
        /// Always shows the project's name; values assigned to it are discarded.
        /// </summary>
        public override string Name
        {
            get => Model.Name;
            set { }
        }

        private bool m_defineMapArea;
        /// <summary>
        /// The change notice is raised before the mouse mode changes. Turning on switches to the
        /// composite track view and pushes DefineMap mode. Turning off pops a mode only when
        /// DefineMap is the current one, so another mode is never popped.
        /// </summary>
        public bool DefineMapArea
        {
            get => m_defineMapArea;
            set
            {
                m_defineMapArea = value;
                OnPropertyChanged();
                if (value)
                {
                    ProjectViewModel.ProjectView = eProjectView.CompositeTrack;
                    VisualProvider.PushMouseMode(eVisualPlotterMouseMode.DefineMap);
                }
                else
                {
                    if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.DefineMap)
                        VisualProvider.PopMouseMode();
                }
            }
        }

        private void VisualProvider_GeoPlotterVisualSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change adds its point as a waypoint of the defined map range only
            // while in DefineMap mode.
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.DefineMap)
                ProjectViewModel.DefinedMapRangeViewModel.AddWaypoint(e.Point);
        }

        /// <summary>
        /// With DefineMap active, a selection box and a model extent, the hardness generation
        /// command runs directly rather than through UndoManager, and the box is cleared. Every
        /// completed selection then ends define-map mode.
        /// </summary>
        private void VisualProvider_GeoPlotterVisualSelectionComplete(object sender, SelectionCompleteEventArgs e)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.DefineMap &&
                VisualProvider.SelectionBox != null && Model.Extent != null)
            {
                new HardnessGenerationCommand(Model, VisualProvider.SelectionBox).getExecute().Invoke();
                VisualProvider.SelectionBox = null;   
            }
            
            DefineMapArea = false;
        }

        /// <summary>
        /// Counts any Include boundary, even one not flagged IsBoundary, whereas
        /// RebuildMapBoundaryPolygons requires that flag.
        /// </summary>
        public bool HasShoreline => Model.GetMapBoundaries().Any(a => a.IncludeExclude == MapBoundary.eMapBoundaryIncludeExclude.Include);

        /// <summary>
        /// Combines the project's own extent with the extent of every map boundary, building a new
        /// composite on each read.
        /// </summary>
        public GeographicExtent Extent
        {
            get
            {
                var sources = new List<IGeographicExtentProvider> { Model };
                sources.AddRange(Model.GetMapBoundaries());
                return new CompositeGeographicExtent(sources).Extent;
            }
        }

        public GeoPlotterVisualProvider VisualProvider { get; set; }

        /// <summary>
        /// Adding or removing shoreline components changes the land area, so the polygons are
        /// rebuilt and the project is marked for regeneration.
        /// </summary>
        private void Boundary_MapLayerComponentsChanged(object sender, MapLayerComponentsChangedEventArgs e)
        {
            RebuildMapBoundaryPolygons();
            ProjectViewModel.RegeneratePending = true;
        }

        /// <summary>
        /// Adapts the parameterless CanDelete to the object-taking signature that
        /// CommandSink.Register expects.
        /// </summary>
        private bool CanDelete(object sender)
        {
            return CanDelete();
        }

        /// <summary>
        /// Paste, Copy, Cut and Select All act only on the shoreline layer's components.
        /// </summary>
        private bool CanPaste(object sender)
        {
            return MapBoundaryPolyLineViewModel.CanPasteComponents();
        }

        private void Paste(object sender)
        {
            MapBoundaryPolyLineViewModel.PasteComponents();
        }

        /// <summary>
        /// Undo and Redo go to the shared UndoManager, so they cover whatever the layers recorded
        /// there.
        /// </summary>
        private bool CanUndo(object sender)
        {
            return UndoManager.CanUndo();
        }

        private void Undo(object sender)
        {
            UndoManager.Undo();
        }

        private bool CanRedo(object sender)
        {
            return UndoManager.CanRedo();
        }

        private void Redo(object sender)
        {
            UndoManager.Redo();
        }

        private bool CanCopy(object sender)
        {
            return MapBoundaryPolyLineViewModel.ComponentsSelected();
        }

        private void Copy(object sender)
        {
            MapBoundaryPolyLineViewModel.CopySelectedComponents();
        }

        private bool CanCut(object sender)
        {
            return MapBoundaryPolyLineViewModel.ComponentsSelected();
        }

        private void Cut(object sender)
        {
            MapBoundaryPolyLineViewModel.CutSelectedComponents();
        }

        private void SelectAll(object sender)
        {
            MapBoundaryPolyLineViewModel.SelectAllComponents();
        }

        /// <summary>
        /// Needs a selected track point; a missing track point view model gives false through `?.`.
        /// </summary>
        private bool CanEditTrack(object sender)
        {
            return TrackPointDisplayVm?.SelectedTrackPoint != null;
        }

        /// <summary>
        /// Commit is offered only while a shoreline component is in editing.
        /// </summary>
        private bool CanCommitEdit(object sender)
        {
            return MapBoundaryPolyLineViewModel.IsEditingComponent;
        }

        private void CommitEdit(object sender)
        {
            MapBoundaryPolyLineViewModel.CommitEditingComponent();
        }

        /// <summary>
        /// Bound to ApplicationCommands.New, this starts a new shoreline component in editing.
        /// </summary>
        private void NewForm(object sender)
        {
            MapBoundaryPolyLineViewModel.AddEditingComponent();
        }

        /// <summary>
        /// A new list is built on each call. Track point items come first, followed by a separator
        /// only if there were any.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            var ret = new List<object>();
            ret.AddRange(TrackPointDisplayVm.GetMenuItems());

            if (ret.Count > 0)
                ret.Add(new Separator());
            // Lists the project's candidate tracks as a submenu. The submenu is disabled when it
            // has no entries.
            var addEditMenuItem = new MenuItem
            {
                Header = "Previously Saved Track",
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/track_edit.png")),
                    Height = 16,
                    Width = 16,
                    IsEnabled = ProjectViewModel.CandidateTracks.Count > 0,
                }
            };
            foreach (var ct in ProjectViewModel.CandidateTracks)
            {
                // The background is light green when a track fully overlaps and orange otherwise.
                // Each foreach iteration captures its own ct, so every item adds its own track
                // through UndoManager, where the action can be undone.
                var candItem = new MenuItem
                {
                    Header = ct.Track.Name,
                    Background = new SolidColorBrush
                    {
                        Color = ct.TrackOverlapStatus == ProjectViewModel.CandidateTrack.eTrackOverlapStatus.AllOverlap
                            ? Colors.LightGreen
                            : Colors.Orange,
                        Opacity = 0.7
                    },
                    Command = new RelayCommand(a => { UndoManager.Execute(new AddTracksCommand(Model, new List<GPSDepthTrack>() { ct.Track })); }),
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/track_candidate.png")),
                        Height = 16,
                        Width = 16
                    }

                };
                addEditMenuItem.Items.Add(candItem);
            }
            addEditMenuItem.IsEnabled = addEditMenuItem.Items.Count > 0;
            ret.Add(addEditMenuItem);
            // Lists the component tracks, each added on its own with AddTrackCommand through
            // UndoManager. The submenu is disabled when empty.
            var addMenuItem = new MenuItem
            {
                Header = "Merge External Track",
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/composite.png")),
                    Height = 16,
                    Width = 16,
                    IsEnabled = ProjectViewModel.ComponentTracks.Count > 0

                }
            };
            foreach (var ct in ProjectViewModel.ComponentTracks)
            {
                var componentItem = new MenuItem
                {
                    Header = ct.Track.Name,
                    Command = new RelayCommand(a => UndoManager.Execute(new AddTrackCommand(Model, ct.Track))),
                    Icon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/track_candidate.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                addMenuItem.Items.Add(componentItem);
            }
            addMenuItem.IsEnabled = addMenuItem.Items.Count > 0;
            ret.Add(addMenuItem);

            // Select All, Paste and the undo manager's items always close the menu, whatever
            // tracks exist.
            ret.Add(new Separator());
            ret.Add(CommandMenuItems.CreateMenuItem(ApplicationCommands.SelectAll, null));
            ret.Add(CommandMenuItems.CreateMenuItem(ApplicationCommands.Paste, null));
            ret.Add(new Separator());
            ret.AddRange(UndoManager.CreateMenuItems());
            return ret;
        }

        /// <summary>
        /// A change to a single shoreline component also reshapes the land area, so the polygons
        /// are rebuilt and regeneration is flagged.
        /// </summary>
        private void Boundary_MapLayerComponentChanged(object sender, MapLayerComponentChangedEventArgs e)
        {
            RebuildMapBoundaryPolygons();
            ProjectViewModel.RegeneratePending = true;
        }
    }
}

/*
 * Drives the map-boundary editor. It builds a layered plot of background images, boundary paths,
 * depth track points, waypoints and charted depth points, turns plotter mouse events in Draw mode
 * into points on the selected boundary, and offers commands to select, create, delete and import
 * boundaries. Changes to the project's extent or to its boundary list all lead to
 * RebuildMapBoundaryPolygons. That method uses Clipper to cut the extent rectangle down to the
 * include boundaries, then subtracts the exclude boundaries, and publishes the result as
 * MapBoundaryPolygons. SelectBoundary keeps _last_selected_boundary_path, EditingMapBoundary and
 * EditingPath in step.
 */
using LorroZo.ViewModels;
using ClipperLib;
using Microsoft.Win32;
using LorroZo.Models;
using LorroZo.Utils;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Path = System.IO.Path;
using LorroZo.Core.Geo.Geometry;


namespace App.Commands
{
    public sealed class BoundaryEditorViewModel : ViewModelBase, IDisplayable, IExtentSource
    {
        /// <summary>
        /// Public backing field for Assets, which creates it on first read;
        /// OnComponentTracksChanged keeps it in line with the project's component tracks.
        /// </summary>
        public NotifyingCollection<NamedRecord> AssetCollection;
        /// <summary>
        /// One layer stack is shared by the plot, the track-point display, the waypoint manager and
        /// every EditingPath, so all of them draw into the same visual tree.
        /// </summary>
        private LayerStack _visual_asset_collection;
        private ImageAggregatorService _image_aggregator;
        private WaypointLayerViewModel _waypoint_manager;
        /// <summary>
        /// The listeners are held in readonly fields so the delegate objects stay referenced for as
        /// long as this view model exists, because they are registered through weak event managers.
        /// </summary>
        protected readonly WeakEventListener<NotifyCollectionChangedEventArgs> trackCollectionChangedHandler;
        protected readonly WeakEventListener<ModelChangedEventArgs> modelChangedHandler;
        protected readonly WeakEventListener<NotifyCollectionChangedEventArgs> componentTracksChangedHandler;
        protected readonly WeakEventListener<ModelChangedEventArgs> extentChangedHandler;
        protected readonly WeakEventListener<PropertyChangedEventArgs> modelPropertyChangedHandler;
        private WeakEventListener<PropertyChangedEventArgs> _selection_changed_handler;
        private readonly WeakEventListener<GeoPlotterMouseEventArgs> _selection_finish_handler;
        private readonly WeakEventListener<GeoPlotterMouseEventArgs> _selection_begin_handler;
        private readonly WeakEventListener<GeoPlotterMouseEventArgs> _mouse_down_handler;
        private TrackPointDisplayViewModel _track_point_display_vm;
        private LorroZo.ViewModels.ProjectViewModel _project_view_model;
        /// <summary>
        /// Draw-mode helper for the selected boundary. It is created on the first selection and
        /// then only re-pointed by RefreshMapBoundary, never recreated.
        /// </summary>
        private EditingPathInfo _editing_path;
        private MapBoundaryViewModel _editing_map_boundary;
        /// <summary>
        /// The boundary chosen last, or null. GetPathIndex, DeletePath and the Draw-mode mouse
        /// handlers read it to decide what to act on.
        /// </summary>
        private MapBoundary _last_selected_boundary_path;
        /// <summary>
        /// Created empty on first access by MapBoundaryPolygons and refilled in place by each
        /// rebuild.
        /// </summary>
        private List<WaterPolygon> _map_boundary_polygons;
        /// <summary>
        /// Width of the square area, in metres, that SetExtentAroundCentroid frames around the
        /// track centroid.
        /// </summary>
        private int _map_size_metres = 5000;

        /// <summary>
        /// Wires the plot layers, the selection and mouse handlers and the model listeners, then
        /// builds the boundary polygons once so they exist before any change arrives.
        /// </summary>
        public BoundaryEditorViewModel(LorroZo.ViewModels.ProjectViewModel c)
        {
            _project_view_model = c;
            this.Model = c.Model;
            // This editor has its own undo history, separate from the global undo manager offered
            // in ProvideMenuItems.
            UndoManager = new UndoRedoManager(null);
            _visual_asset_collection = new LayerStack();
            // Background images come from ImageAggregator, which is created here on first use.
            // Their layer has ExtentProvider off, while the path layer added next has it on.
            var image_layer = new ImageOverlayLayer(ImageAggregator.Assets, null, false);
            image_layer.ExtentProvider = false;
            _visual_asset_collection.AddCollection(10, image_layer);
            _visual_asset_collection.AddCollection(40, new PathViewModel(this)
            {
                ExtentProvider = true
            });
            // Shows the Generate Map, Draw and Crop options on the plotter; Draw and DefineMap
            // modes are what the handlers below react to.
            VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(_visual_asset_collection, true, 2, false, null)
            {
                ShowGenerateMap = true,
                ShowDraw = true,
                ShowCrop = true
            };
            VisualProvider.ContextMenuGenerator = new VisualContextMenuProvider(this, VisualProvider.SelectionManager);
            // The track-point display shares this editor's undo manager, plotter and layer stack,
            // so its edits appear on the same plot and in the same undo history.
            _track_point_display_vm = new TrackPointDisplayViewModel(Model.CompositeTrack, UndoManager, VisualProvider, PaletteFactory.DefaultTrackPalette, _visual_asset_collection, c.hardness_manager_view_model.hardness_manager as SPIDataSpectraRaw) { hardness_manager_view_model = c.hardness_manager_view_model };
            _visual_asset_collection.AddCollection(50, track_point_display_vm.visual_asset_collection_trackpoints);

            _visual_asset_collection.AddCollection(100, new charted_depthpoint_displayview_model(c));
            _waypoint_manager = new WaypointLayerViewModel(_visual_asset_collection, 80, VisualProvider.SelectionManager, false, null);

            // Only a finished box in DefineMap mode matters here. It becomes the project extent
            // and the box is then cleared, so a later selection does not apply the same box again.
            VisualProvider.GeoPlotterVisualSelectionComplete += (o, d) =>
            {
                // this event will supply the common VisualProvider.SelectionBox which can be used
                // in the define map mode to aid the setting the map extent
                if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.DefineMap &&
                    VisualProvider.SelectionBox != null && Model.Extent != null)
                {
                    var command = new UndoableDefineMapExtent(Model, VisualProvider.SelectionBox);
                    command.ProcedureToInvoke();
                    VisualProvider.SelectionBox = null;
                }
            };
            // Pin drops on the plotter go straight to the waypoint layer.
            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.HandlePinDrop;

            this._selection_changed_handler = new WeakEventListener<PropertyChangedEventArgs>((o, d) =>
            {
                // Only SelectedAsset changes matter; other property notifications from the
                // selection manager are ignored.
                if (d.PropertyName == "SelectedAsset")
                {
                    // Selecting a boundary layer makes its MapBoundary the one being edited.
                    if (VisualProvider.SelectionManager.SelectedAsset != null && VisualProvider.SelectionManager.SelectedAsset is Layer)
                    {
                        SelectBoundary((VisualProvider.SelectionManager.SelectedAsset as Layer).MapBoundary);
                    }
                    else if (VisualProvider.SelectionManager.SelectedAsset == null || !(VisualProvider.SelectionManager.SelectedAsset is VSMarker))
                    {
                        SelectBoundary(null);
                    }
                }
            });
            PropertyChangedEventManager.AddListener(VisualProvider.SelectionManager, _selection_changed_handler, string.Empty);

            this.modelPropertyChangedHandler = new WeakEventListener<PropertyChangedEventArgs>((o, d) =>
            {
                // Re-raises these model property names on this view model so bindings to it
                // refresh as well.
                if (d.PropertyName == "CompositeTrack" || d.PropertyName == "CandidateTracks" || d.PropertyName == "NMEA_NextLineSourceType" || d.PropertyName == "Extent")
                {
                    OnPropertyChanged(d.PropertyName);
                }
                // The boundary polygons are rebuilt on every Extent change.
                if (d.PropertyName == "Extent")
                {
                    this.RebuildMapBoundaryPolygons();
                }
            });
            PropertyChangedEventManager.AddListener(Model, modelPropertyChangedHandler, string.Empty);

            // Keeps Assets in step with the model's component tracks.
            componentTracksChangedHandler = new WeakEventListener<NotifyCollectionChangedEventArgs>(OnComponentTracksChanged);
            CollectionChangedEventManager.AddListener(Model.ComponentTracks, componentTracksChangedHandler);

            // Any change inside a boundary model, such as a point edit, rebuilds the polygons.
            modelChangedHandler = new WeakEventListener<ModelChangedEventArgs>((o, d) =>
            {
                RebuildMapBoundaryPolygons();
            });
            ModelChangedEventManager<MapBoundary>.AddListener(Model.GetMapBoundaries(), modelChangedHandler);

            // Adding or removing boundaries also rebuilds the polygons.
            trackCollectionChangedHandler = new WeakEventListener<NotifyCollectionChangedEventArgs>((o, d) =>
            {
                RebuildMapBoundaryPolygons();
            });
            CollectionChangedEventManager.AddListener(Model.GetMapBoundaries(), trackCollectionChangedHandler);

            // Initial build, so MapBoundaryPolygons is filled before any extent or boundary change
            // arrives.
            RebuildMapBoundaryPolygons();
            // Mouse-down adds points, selection-begin moves the last point and selection-finish
            // marks the path complete; all three act only in Draw mode.
            _selection_finish_handler = new WeakEventListener<GeoPlotterMouseEventArgs>(_mouse_selection_finish_weak_manager);
            _selection_begin_handler = new WeakEventListener<GeoPlotterMouseEventArgs>(_mouse_selection_begin_weak_manager);
            _mouse_down_handler = new WeakEventListener<GeoPlotterMouseEventArgs>(_mouse_down_weak_manager);
            MouseSelectionFinishedEventManager.AddListener(VisualProvider, _selection_finish_handler);
            MouseSelectionBeganEventManager.AddListener(VisualProvider, _selection_begin_handler);
            MouseDownEventManager.AddListener(VisualProvider, _mouse_down_handler);
        }

        #region Overrides

        /// <summary>
        /// Builds the plot context menu in this order: track-point items, the plotter's own edit
        /// items, a submenu to add candidate tracks, a submenu to remove component tracks, this
        /// editor's undo items, and then the global undo items when that history is not empty.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems(ContextMenu c)
        {
            var options = new List<object>();

            options.AddRange(track_point_display_vm.GetMenuItems());
            // A separator is added only when the track-point display supplied items, so the menu
            // never opens with one.
            if (options.Count() > 0)
            {
                options.Add(new Separator());
            }

            // Add all the cut, copy etc menu items from the visual provider:
            foreach (var item in VisualProvider.ProvideMenuItems())
            {
                options.Add(item);
            }
            options.Add(new Separator());

            // Tracks ++++++++++++++++++++++++++++++++++++++++

            var tracks = new MenuItem();
            tracks.Header = "Depth Tracks";
            var tracks_img = new Image() { Source = new BitmapImage(new Uri(@"/LorroZo;component/Resources/track_point_2.png", UriKind.Relative)), Height = 16, Width = 16 };
            // Greys out the icon when there are no candidate tracks; the submenu itself is
            // disabled further down by its own item count.
            tracks_img.IsEnabled = ProjectViewModel.CandidateTracks.Count > 0;
            tracks.Icon = tracks_img;

            foreach (var track in ProjectViewModel.CandidateTracks)
            {
                var item = new MenuItem();
                item.Header = track.Track.Name;
                // Tracks whose overlap status is Add are tinted light green and all others orange,
                // both at 70% opacity.
                item.Background = new SolidColorBrush() { Color = track.TrackOverlapStatus == TrackVM.eOverlapStatus.Add ? Colors.LightGreen : Colors.Orange, Opacity = 0.7 };
                // Each command holds its own track and the project, so choosing the item adds that
                // track whatever the menu state is by then.
                item.Command = new AddTrackCommand(track.Track, Model);
                var item_img = new Image() { Source = new BitmapImage(new Uri(@"/LorroZo;component/Resources/track_point_add.png", UriKind.Relative)), Height = 16, Width = 16 };
                item.Icon = item_img;
                tracks.Items.Add(item);
            }

            // With no candidate tracks the submenu stays visible but disabled.
            tracks.IsEnabled = tracks.Items.Count > 0;
            options.Add(tracks);


            var component_tracks = new MenuItem();
            component_tracks.Header = "Remove Depth Track";
            var component_tracks_img = new Image() { Source = new BitmapImage(new Uri(@"/LorroZo;component/Resources/delete_pin.png", UriKind.Relative)), Height = 16, Width = 16 };
            component_tracks_img.IsEnabled = ProjectViewModel.ComponentTracks.Count > 0;
            component_tracks.Icon = component_tracks_img;

            foreach (var track in ProjectViewModel.ComponentTracks)
            {
                var item = new MenuItem();
                item.Header = track.Track.Name;
                // Removing goes straight to Project.RemoveTrack; the resulting ComponentTracks
                // change then reaches OnComponentTracksChanged, which updates Assets.
                item.Command = new RemoveTrackCommand(track.Track, Model);
                var item_img = new Image() { Source = new BitmapImage(new Uri(@"/LorroZo;component/Resources/track_point_add.png", UriKind.Relative)), Height = 16, Width = 16 };
                item.Icon = item_img;
                component_tracks.Items.Add(item);
            }


            component_tracks.IsEnabled = component_tracks.Items.Count > 0;
            options.Add(component_tracks);


            // End Tracks ++++++++++++++++++++++++++++++++++++++++



            options.Add(new Separator());
            foreach (var item in UndoManager.CreateMenuItems())
            {
                options.Add(item);
            }

            // The global undo and redo items are appended only when that history can undo or redo
            // something.
            if (global::Views.WaypointCollectionsViewModel.Instance.GlobalUndoManager.CanRedo() || global::Views.WaypointCollectionsViewModel.Instance.GlobalUndoManager.CanUndo())
            {
                options.Add(new Separator());

                foreach (var item in global::Views.WaypointCollectionsViewModel.Instance.GlobalUndoManager.CreateMenuItems())
                {
                    options.Add(item);
                }
            }

            return options;
        }



        #endregion

        public NotifyingCollection<NamedRecord> Assets
        {
            get
            {
                // Created on first read, so callers such as OnComponentTracksChanged never get
                // null.
                if (AssetCollection == null)
                    AssetCollection = new NotifyingCollection<NamedRecord>();
                return AssetCollection;
            }
            internal set
            {
                // The setter replaces the whole collection and notifies, so bindings pick up the
                // new instance.
                AssetCollection = value;
                OnPropertyChanged("Assets");
            }
        }

        public ImageAggregatorService ImageAggregator
        {
            get
            {
                // Created once from the workspace assets stored under the BackgroundImage type;
                // later reads reuse the same service.
                if (_image_aggregator == null)
                    _image_aggregator = new ImageAggregatorService(WorkspaceManager.Instance.WorkspaceAssets[typeof(BackgroundImage)]);
                return _image_aggregator;
            }
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get { return _waypoint_manager; }
        }

        #region Public Properties

        public UndoRedoManager UndoManager { get; private set; }
        public TrackPointDisplayViewModel track_point_display_vm
        {
            get { return _track_point_display_vm; }
        }

        /// <summary>
        /// Reuses the first boundary with no points, if any, so repeated Draw starts do not pile up
        /// empty boundaries; only when none exists is a new one created and selected.
        /// </summary>
        public void SelectOrCreateBoundary()
        {
            foreach (MapBoundary boundary in this.Model.GetMapBoundaries())
            {
                if (boundary.Path.Count == 0)
                {
                    SelectBoundary(boundary);
                    return;
                }
            }
            var n = CreateBoundary();
            SelectBoundary(n);
        }
        public ICommand NewTrackPathCommand
        {
            // Each read returns a new RelayCommand bound to SelectOrCreateBoundary.
            get { return new RelayCommand(param => SelectOrCreateBoundary()); }
        }
        /// <summary>
        /// In Draw mode, every mouse-down appends the clicked longitude and latitude to the
        /// boundary being edited; nothing happens until a boundary has been selected.
        /// </summary>
        private void _mouse_down_weak_manager(object s, GeoPlotterMouseEventArgs d)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw && d.IsMouseDown && EditingPath != null)
            {
                this.EditingPath.AddTrackPoint(d.VMouseCoord_Long, d.VMouseCoord_Lat);
            }
        }
        /// <summary>
        /// Starting a drag in Draw mode with no boundary selected picks or creates one first, which
        /// also creates EditingPath, so the call below has a path to update.
        /// </summary>
        private void _mouse_selection_begin_weak_manager(object s, GeoPlotterMouseEventArgs d)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw)
            {
                if (this._last_selected_boundary_path == null)
                {
                    this.SelectOrCreateBoundary();
                }
                this.EditingPath.SetLastTrackPoint(d.VMouseCoord_Long, d.VMouseCoord_Lat);
            }
        }
        /// <summary>
        /// Ends the current stroke by marking the editing path complete; the matching
        /// MarkAsNotComplete happens in SelectBoundary when the selection is cleared.
        /// </summary>
        private void _mouse_selection_finish_weak_manager(object s, GeoPlotterMouseEventArgs d)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw && EditingPath != null)
            {
                this.EditingPath.MarkAsComplete();
            }
        }

        public LorroZo.ViewModels.ProjectViewModel ProjectViewModel
        {
            get { return _project_view_model; }
        }

        public Project Model { get; set; }


        public override string ImageSource
        {
            get { return "/LorroZo;component/Resources/shoreline_root_icon.png"; }
        }
        /// <summary>
        /// The name always comes from the project model; assignments are ignored.
        /// </summary>
        public override string Name { get { return Model.Name; } set { } }

        public EditingPathInfo EditingPath
        {
            get { return _editing_path; }
            set
            {
                _editing_path = value;
                OnPropertyChanged("EditingPath");
            }
        }

        /// <summary>
        /// Setting this also raises PathSelected, because that property is derived from it.
        /// </summary>
        public MapBoundaryViewModel EditingMapBoundary
        {
            get { return _editing_map_boundary; }
            set
            {
                _editing_map_boundary = value;
                OnPropertyChanged("EditingMapBoundary");
                OnPropertyChanged("PathSelected");
            }
        }

        public bool PathSelected { get { return EditingMapBoundary != null; } }

        /// <summary>
        /// With null it marks the editing path not complete and clears EditingMapBoundary, but
        /// keeps the EditingPath object. With a boundary it builds a new MapBoundaryViewModel only
        /// when the boundary actually changed, then creates EditingPath once or re-points the
        /// existing one.
        /// </summary>
        private void SelectBoundary(MapBoundary path)
        {
            this._last_selected_boundary_path = path;
            if (path == null)
            {
                if (EditingPath != null)
                {
                    EditingPath.MarkAsNotComplete();
                }
                this.EditingMapBoundary = null;
            }
            else
            {
                // Selecting the boundary that is already selected keeps its view model, so no
                // extra PathSelected notification is raised.
                if (this.EditingMapBoundary == null || this.EditingMapBoundary.MapBoundary != path)
                {
                    this.EditingMapBoundary = new MapBoundaryViewModel(path, this);
                    OnPropertyChanged("PathSelected");
                }

                if (EditingPath == null)
                {
                    this.EditingPath = new EditingPathInfo(path, this.EditingMapBoundary, this._visual_asset_collection, VisualProvider, VisualProvider.SelectionManager);
                }
                else
                {
                    this.EditingPath.RefreshMapBoundary(path, this.EditingMapBoundary);
                }

            }
        }


        /// <summary>
        /// Each read returns a new command; it can run whenever the project has at least one
        /// boundary.
        /// </summary>
        public RelayCommand NextPathCommand { get { return new RelayCommand(param => NextPath(), param => CanNextPath()); } }

        /// <summary>
        /// Returns the selected boundary's position in the model list. It returns -1 when nothing
        /// is selected, or when IndexOf does not find the boundary, for example once it is no
        /// longer in the list.
        /// </summary>
        private int GetPathIndex()
        {
            if (_last_selected_boundary_path != null)
            {
                return Model.GetMapBoundaries().IndexOf(_last_selected_boundary_path);
            }
            return -1;
        }

        /// <summary>
        /// Indices outside 0..Count-1 clear the selection rather than throwing.
        /// </summary>
        private void SelectPath(int path_index)
        {
            if (path_index >= 0 && path_index < Model.GetMapBoundaries().Count)
            {
                SelectBoundary(Model.GetMapBoundaries()[path_index]);
            }
            else
            {
                SelectBoundary(null);
            }
        }
        /// <summary>
        /// Steps forward with wrap-around. With 3 boundaries and index 2 selected, 3 is not below
        /// 3, so index 0 is selected. With nothing selected, -1 becomes 0 and the first boundary is
        /// chosen.
        /// </summary>
        private void NextPath()
        {
            var index = GetPathIndex();
            ++index;
            if (index < Model.GetMapBoundaries().Count)
            {
                SelectPath(index);
            }
            else
            {
                SelectPath(0);
            }
        }

        private bool CanNextPath()
        {
            return Model.GetMapBoundaries().Count > 0;
        }


        public RelayCommand PreviousPathCommand { get { return new RelayCommand(param => PreviousPath(), param => CanPreviousPath()); } }

        /// <summary>
        /// Steps back with wrap-around. From index 0, -1 fails the check and the last index,
        /// Count-1, is selected. With nothing selected, -1 becomes -2, which also selects the last
        /// boundary.
        /// </summary>
        private void PreviousPath()
        {
            var index = GetPathIndex();
            --index;
            if (index >= 0)
            {
                SelectPath(index);
            }
            else
            {
                SelectPath(Model.GetMapBoundaries().Count - 1);
            }
        }

        private bool CanPreviousPath()
        {
            return Model.GetMapBoundaries().Count > 0;
        }

        #endregion

        public void OnSelectionPropertyChanged(object o, PropertyChangedEventArgs d)
        {
        }
        /// <summary>
        /// Mirrors component-track changes into Assets: removed items first, then added ones, so a
        /// replace event leaves only the new track.
        /// </summary>
        public void OnComponentTracksChanged(object o, NotifyCollectionChangedEventArgs d)
        {
            if (d.OldItems != null)
            {
                foreach (GPSDepthTrack item in d.OldItems)
                {
                    Assets.Remove(item);
                }
            }
            if (d.NewItems != null)
            {
                foreach (GPSDepthTrack item in d.NewItems)
                {
                    Assets.Add(item);
                }
            }
        }

        /// <summary>
        /// Creates a boundary with no points and adds it to the model through
        /// UndoableAddBoundary.ProcedureToInvoke, not through UndoManager, unlike DeleteBoundary.
        /// </summary>
        public MapBoundary CreateBoundary()
        {
            var path = new MapBoundary(null, 0d, 0L);
            new UndoableAddBoundary(Model, path).ProcedureToInvoke();
            return path;
        }
        /// <summary>
        /// Deletes through the undo manager, then moves the selection on. If the deleted boundary
        /// is no longer in the list, GetPathIndex gives -1 and NextPath selects index 0, or clears
        /// the selection when no boundaries remain.
        /// </summary>
        public void DeleteBoundary(MapBoundary path)
        {
            UndoManager.Execute(new UndoableDeleteBoundary(this.Model, path));
            NextPath();
        }
        public ICommand DeleteBoundaryCommand
        {
            get { return new RelayCommand(param => DeletePath()); }
        }

        /// <summary>
        /// Does nothing when no boundary is selected.
        /// </summary>
        private void DeletePath()
        {
            if (_last_selected_boundary_path != null)
            {
                DeleteBoundary(_last_selected_boundary_path);
            }
        }



        public void OnBoundaryChosen(PathBase o, bool complete)
        {
            new UndoableAddTracks(o as MapBoundary).ProcedureToInvoke();
        }

        /// <summary>
        /// True as soon as any boundary is marked Include, whatever its point count or other flags.
        /// </summary>
        public bool HasShoreline
        {
            get
            {
                foreach (MapBoundary bp in Model.GetMapBoundaries())
                {
                    if (bp.IncludeExclude == eMapBoundaryIncludeExclude.Include)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public int MapSizeMetres
        {
            get
            {
                return _map_size_metres;
            }
            set
            {
                _map_size_metres = value;
                OnPropertyChanged("MapSizeMetres");
            }
        }


        /// <summary>
        /// Arithmetic mean of all composite-track sample positions. For samples at (10, 20) and
        /// (12, 22) it returns (11, 21).
        /// </summary>
        private GPSCoordinate _my_location()
        {
            var accum_lat = 0d;
            var accum_long = 0d;

            var index = 0;
            foreach (DepthSample point in Model.CompositeTrack)
            {
                accum_lat += point.Latitude;
                accum_long += point.Longitude;

                ++index;
            }
            return new GPSCoordinate(accum_lat / index, accum_long / index);
        }


        /// <summary>
        /// Frames a square of MapSizeMetres around the track centroid. Each edge is clamped with
        /// Math.Max or Math.Min against the current project extent, so the result never reaches
        /// past it. MapSizeMetres / 2 is integer division: 5001 gives 2500.
        /// </summary>
        public void SetExtentAroundCentroid()
        {
            var latest = _my_location();

            var extent = new GeographicExtent();
            extent.MinLatitude = Math.Max(Model.Extent.MinLatitude, GPSCoordinate.latitude_at_distance_from_origin_metres(latest, MapSizeMetres / 2));
            extent.MaxLatitude = Math.Min(Model.Extent.MaxLatitude, GPSCoordinate.latitude_at_distance_from_origin_metres(latest, MapSizeMetres / -2));
            extent.MinLongitude = Math.Max(Model.Extent.MinLongitude, GPSCoordinate.longitude_at_distance_from_origin_metres(latest, MapSizeMetres / -2));
            extent.MaxLongitude = Math.Min(Model.Extent.MaxLongitude, GPSCoordinate.longitude_at_distance_from_origin_metres(latest, MapSizeMetres / 2));

            // The new extent is applied through the undoable command; the resulting Extent change
            // then triggers RebuildMapBoundaryPolygons through the model listener.
            new UndoableDefineMapExtent(Model, extent).ProcedureToInvoke();
        }

        /// <summary>
        /// Starts from a clone of the project extent so the union below never changes the model's
        /// object. It then unions in the extent of every boundary that is a boundary, has at least
        /// 3 points and has UseDepth set. It returns null when there is no project extent and no
        /// such boundary.
        /// </summary>
        public GeographicExtent Extent
        {
            get
            {
                GeographicExtent retval = null;

                // add project extent
                if (Model.Extent != null)
                {
                    retval = Model.Extent.Clone() as GeographicExtent;
                }

                // add inner bounds
                foreach (MapBoundary item in Model.GetMapBoundaries())
                {
                    if (item.IsBoundary && item.Path.Count >= 3)
                    {
                        if (item.UseDepth)
                        {
                            if (retval == null)
                            {
                                retval = item.Extent.Clone() as GeographicExtent;
                            }
                            else
                            {
                                retval = retval.Union(item.Extent);
                            }
                        }
                    }
                }

                return retval;
            }
        }
        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider { get; set; }

        /// <summary>
        /// Converts degrees to Clipper integer coordinates scaled by 1e8, with X as longitude and Y
        /// as latitude. For example, longitude 1.23456789 becomes 123456789. Consecutive points
        /// that round to the same integer pair are dropped, so repeated clicks do not create
        /// zero-length edges.
        /// </summary>
        public static List<IntPoint> ToClipperPoints(IEnumerable<PathPoint> tls)
        {
            var retval = new List<IntPoint>();
            IntPoint intermediate;
            foreach (var coord in tls)
            {
                intermediate = new IntPoint((long)(coord.longitude() * 1e+08), (long)(coord.latitude() * 1e+08), 0L);
                if (retval.Count == 0 || (retval[retval.Count - 1].X != intermediate.X || retval[retval.Count - 1].Y != intermediate.Y))
                    retval.Add(intermediate);
            }
            return retval;
        }

        /// <summary>
        /// Reverses ToClipperPoints: Y/1e8 becomes latitude, X/1e8 becomes longitude, and points
        /// are numbered from 0 in list order.
        /// </summary>
        public static List<PathPoint> ToGpsPoints(List<IntPoint> tls)
        {
            var retval = new List<PathPoint>();
            int idx = 0;
            foreach (var point in tls)
            {
                retval.Add(new PathPoint(point.Y / 1e+08, point.X / 1e+08, idx++));
            }
            return retval;
        }

        /// <summary>
        /// The water area is the extent rectangle, intersected with each include boundary in turn,
        /// minus every exclude boundary. Only boundaries with IsBoundary set and at least 3 points
        /// take part. With no include boundaries the whole rectangle is the subject of the
        /// difference.
        /// </summary>
        public void RebuildMapBoundaryPolygons()
        {
            // Nothing can be built without an extent, and the existing polygons are left as they
            // were.
            if (Extent == null)
            {
                return;
            }
            // Flags the project for regeneration before any early return, so the flag is also set
            // when all boundaries are removed.
            ProjectViewModel.RegeneratePending = true;
            if (Model.GetMapBoundaries().Count == 0)
            {
                MapBoundaryPolygons.Clear();
                OnPropertyChanged("MapBoundaryPolygons");
                return;
            }

            var clipper = new Clipper(0);
            List<List<IntPoint>> output;

            var base_polygon = new List<PathPoint>();
            // The four extent corners in order, from (min lat, min long) anticlockwise on a
            // north-up map, form the starting subject polygon.
            base_polygon.Add(new PathPoint(Extent.MinLatitude, Extent.MinLongitude, 0));
            base_polygon.Add(new PathPoint(Extent.MinLatitude, Extent.MaxLongitude, 1));
            base_polygon.Add(new PathPoint(Extent.MaxLatitude, Extent.MaxLongitude, 2));
            base_polygon.Add(new PathPoint(Extent.MaxLatitude, Extent.MinLongitude, 3));
            var base_boundary = ToClipperPoints(base_polygon);
            clipper.AddPolygon(base_boundary, PolyType.ptSubject);

            // perform intersection of map extent & include boundaries
            output = new List<List<IntPoint>>();
            // Records whether any include boundary was applied, which decides below whether the
            // difference starts from output or from the bare rectangle.
            bool add_mode = false;
            foreach (MapBoundary path_item in Model.GetMapBoundaries())
            {
                if (path_item.IsBoundary && path_item.Path.Count >= 3 && path_item.IncludeExclude == eMapBoundaryIncludeExclude.Include)
                {
                    add_mode = true;
                    // Each include polygon is first simplified with even-odd fill, so a
                    // self-crossing drawn outline becomes simple polygons before the intersection.
                    clipper.AddPolygons(Clipper.SimplifyPolygon(ToClipperPoints(path_item.Path), PolyFillType.pftEvenOdd), PolyType.ptClip);
                    clipper.Execute(ClipType.ctIntersection, output, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                    // ... and move the result into the new clipper
                    clipper = new Clipper(0);
                    foreach (var polygon_item in output)
                    {
                        polygon_item.Reverse();
                    }
                    clipper.AddPolygons(output, PolyType.ptSubject);
                }
            }

            // perform difference of the previous result & exclude boundaries
            clipper = new Clipper(0);
            if (add_mode)
            {
                clipper.AddPolygons(output, PolyType.ptSubject);
            }
            else
            {
                clipper.AddPolygon(base_boundary, PolyType.ptSubject);
            }
            foreach (MapBoundary boundary_path_item in Model.GetMapBoundaries())
            {
                if (boundary_path_item.IsBoundary && boundary_path_item.Path.Count >= 3 && boundary_path_item.IncludeExclude == eMapBoundaryIncludeExclude.Exclude)
                {
                    // All exclude polygons are added as clip together, so one difference removes
                    // them all at once.
                    clipper.AddPolygons(Clipper.SimplifyPolygon(ToClipperPoints(boundary_path_item.Path), PolyFillType.pftEvenOdd), PolyType.ptClip);
                }
            }

            clipper.Execute(ClipType.ctDifference, output, PolyFillType.pftNonZero, PolyFillType.pftNonZero);



            // The list instance is kept and refilled, so holders of the MapBoundaryPolygons
            // reference see the new contents.
            MapBoundaryPolygons.Clear();
            foreach (var polygon_item in output)
            {
                var newpoly = new WaterPolygon();
                // Records the Clipper winding direction of each ring, which separates outer rings
                // from the holes left by exclusions inside them.
                newpoly.ConnectivityOrientation = Clipper.Orientation(polygon_item);
                var s = ToGpsPoints(polygon_item);
                foreach (var point in s)
                {
                    newpoly.BoundaryPoints.Add(new GPSCoordinate(point.latitude(), point.longitude()));
                }
                MapBoundaryPolygons.Add(newpoly);
            }
            OnPropertyChanged("MapBoundaryPolygons");
        }

        public List<WaterPolygon> MapBoundaryPolygons
        {
            get
            {
                if (_map_boundary_polygons == null)
                {
                    _map_boundary_polygons = new List<WaterPolygon>();
                }
                return _map_boundary_polygons;
            }
        }
        public ICommand ImportBoundaryCommand
        {
            get { return new RelayCommand(param => ImportMapBoundary(param)); }
        }
        public ICommand DeleteAllBoundariesCommand
        {
            // Each read returns a new command, enabled only while the project has at least one
            // boundary.
            get { return new RelayCommand(param => DeleteAllBoundaries(param), param => CanDeleteAllBoundaries(param)); }
        }
        private bool CanDeleteAllBoundaries(object param)
        {
            return Model.GetMapBoundaries().Count > 0;
        }
        /// <summary>
        /// Asks for confirmation first; only a true dialog result deletes.
        /// </summary>
        private void DeleteAllBoundaries(object param)
        {
            var dialog = new DeleteBoundariesDialog();
            dialog.DataContext = new DeleteBoundariesDialogViewModel();
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (dialog.ShowDialog().Value)
            {
                // Copies the boundaries into a separate list first, so the command is handed a
                // snapshot rather than the live collection it removes from. All of them go through
                // one UndoableDeleteBoundary on the undo manager.
                List<MapBoundary> models = new List<MapBoundary>();
                foreach (PathBase item in Model.GetMapBoundaries())
                {
                    models.Add(item as MapBoundary);
                }
                if (models.Count > 0)
                    UndoManager.Execute(new UndoableDeleteBoundary(Model, models));
            }
        }
        private void ImportMapBoundary(object param)
        {
            ImportMapBoundaryFromShorelineFile();
        }

        #region Helpers
        /// <summary>
        /// Fallback reader: reads the whole file as text and parses it with SharpKml's Parser,
        /// passing false as the second argument, then wraps the root in a KmlFile.
        /// </summary>
        private static KmlFile _read_patch(string path)
        {
            using (var stream = new StreamReader(path))
            {
                var old = new Parser();
                old.ParseString(stream.ReadToEnd(), false);
                return (KmlFile.Create(old.Root, true));
            }
        }

        /// <summary>
        /// Every coordinate collection under every placemark becomes its own boundary, so a
        /// placemark holding several rings yields several boundaries. All are marked as exclude
        /// boundaries with UseDepth and IsBoundary set.
        /// </summary>
        private List<MapBoundary> load_map_polygons(Kml k)
        {
            var l = new List<MapBoundary>();
            if (k != null)
            {
                foreach (var placemark in k.Flatten().OfType<Placemark>())
                {
                    foreach (var polygon in placemark.Flatten().OfType<CoordinateCollection>())
                    {
                        var path = new List<PathPoint>();
                        var seq = 0;
                        foreach (SharpKml.Base.Vector point in polygon.OfType<SharpKml.Base.Vector>())
                        {
                            // Points that fail the coordinate range check are skipped, and the
                            // sequence number only counts kept points, so numbering stays
                            // contiguous.
                            if (GPSCoordinate.CoordinatesWithinRange(point.Latitude, point.Longitude))
                                path.Add(new PathPoint(point.Latitude, point.Longitude, seq++));
                        }
                        // A collection with no valid points produces no boundary; the kept points
                        // are simplified with a tolerance of 0.5 before the boundary is built.
                        if (path.Count > 0)
                            l.Add(new MapBoundary(PathSimplifier.Simplify(path, 0.5), 0d, 0L)
                            {
                                Name = placemark.Name,
                                IncludeExclude = eMapBoundaryIncludeExclude.Exclude,
                                UseDepth = true,
                                IsBoundary = true
                            });
                    }
                }
            }

            return l;
        }

        /// <summary>
        /// Reads the default KML document inside a KMZ archive. If its root is not a Kml element,
        /// it reports that nothing was found and returns an empty list.
        /// </summary>
        private List<MapBoundary> load_map_polygons_from_zip(string path)
        {
            var _kmz = KmzFile.Open(path);
            var _kml_file = _kmz.GetDefaultKmlFile();
            var _kml = _kml_file.Root as Kml;
            if (_kml != null)
            {
                return load_map_polygons(_kml);
            }
            else
            {
                MessageBoxHelper.ShowMessage(
                    "Import shorelines",
                    "Nothing to import",
                    string.Format("No placemarks of any kind, nor a toto shoreline were found within file {0}.", Path.GetFileName(path)),
                    null, false);
                return new List<MapBoundary>();
            }
        }
        private List<MapBoundary> load_map_polygons_from_kml(string path)
        {
            // The file is opened read-only and shared for reading. A first SharpKml load whose
            // root is not Kml is retried with _read_patch before the import gives up with a
            // message and an empty list.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var _kml_file = KmlFile.Load(fileStream);
                var _kml = _kml_file.Root as Kml;
                if (_kml == null)
                {
                    var old = _read_patch(path);
                    if (old != null)
                    {
                        _kml = old.Root as Kml;
                    }
                }
                if (_kml != null)
                {
                    return load_map_polygons(_kml);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(
                        "Import shorelines",
                        "Nothing to import",
                        string.Format("No placemarks of any kind, nor a toto shoreline were found within file {0}.", Path.GetFileName(path)),
                        null, false);
                    return new List<MapBoundary>();
                }
            }
        }
        /// <summary>
        /// Only DepthTrackItem entries from the reef import are used. Each track's path is
        /// simplified with tolerance 0.5 and turned into a named exclude boundary; other entries
        /// are skipped.
        /// </summary>
        private List<MapBoundary> load_map_polygons_from_reef_file(string path)
        {
            var ds = new DataStorage();

            var shorelines = ds.ImportMapBoundaryFromRefFile(path, Path.GetFileNameWithoutExtension(path), new GPSSounderProfile());

            var maps = new List<MapBoundary>();
            foreach (var pm in shorelines)
            {
                if (pm is DepthTrackItem)
                {
                    var track_path = new DepthTrackPath(pm.Model as GPSDepthTrack, 0d, 1L);
                    MapBoundary d = new MapBoundary(PathSimplifier.Simplify(new List<PathPoint>(track_path.Path), 0.5), 0d, 0L);
                    d.Name = (pm.Model as GPSDepthTrack).Name;
                    d.IncludeExclude = eMapBoundaryIncludeExclude.Exclude;
                    d.UseDepth = true;
                    d.IsBoundary = true;
                    maps.Add(d);
                }
            }
            return maps;
        }
        /// <summary>
        /// Every track read from the database file becomes a simplified exclude boundary carrying
        /// the track's name, in the same way as reef tracks.
        /// </summary>
        private List<MapBoundary> load_map_polygons_from_db_file(string path)
        {
            var tracks = DatabaseFileReader.ReadTracks(path, EditModeKind.Import);
            var maps = new List<MapBoundary>();
            foreach (var track in tracks)
            {
                var track_path = new DepthTrackPath(track, 0d, 1L);
                var d = new MapBoundary(PathSimplifier.Simplify(new List<PathPoint>(track_path.Path), 0.5), 0d, 0L);
                d.Name = track.Name;
                d.IncludeExclude = eMapBoundaryIncludeExclude.Exclude;
                d.UseDepth = true;
                d.IsBoundary = true;
                maps.Add(d);
            }
            return maps;
        }
        #endregion

        /// <summary>
        /// Lets the user pick several files and loads each by lower-cased extension: .kml, .kmz,
        /// .reef or .db. Other extensions show a message and the loop moves on. All boundaries
        /// found are added in one UndoableAddBoundary call after the loop, and a summary dialog
        /// reports the count.
        /// </summary>
        private void ImportMapBoundaryFromShorelineFile()
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "KML shoreline files (*.kml, *.kmz)|*.kml;*.kmz|KML shorelines achieved from geolocating images (*.reef)|*.reef|GPX files (*.gpx)|*.gpx|Depth Tracks (*.reef, *.zip)|*.reef|Import Map Boundary (*.zip)|*.zip|Database track has changed (*.db)|*.db|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            dlg.Multiselect = true;

            if (dlg.ShowDialog() == true)
            {
                var results = new List<MapBoundary>();
                try
                {
                    foreach (var file in dlg.FileNames)
                    {
                        if (Path.GetExtension(file).ToLower() == ".kml")
                        {
                            results.AddRange(load_map_polygons_from_kml(file));
                        }
                        else if (Path.GetExtension(file).ToLower() == ".kmz")
                        {
                            results.AddRange(load_map_polygons_from_zip(file));
                        }
                        else if (Path.GetExtension(file).ToLower() == ".reef")
                        {
                            results.AddRange(load_map_polygons_from_reef_file(file));
                        }
                        else if (Path.GetExtension(file).ToLower() == ".db")
                        {
                            results.AddRange(load_map_polygons_from_db_file(file));
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("Cannot import file", string.Format("Importing {0} format files is not yet implemented.", Path.GetExtension(file)), "Unsupported file type", null, false);
                        }
                    }
                    // Adding only after the loop means an exception from any file skips the add
                    // for every file, including those already read, and goes straight to the error
                    // message.
                    new UndoableAddBoundary(Model, results).ProcedureToInvoke();

                    string notify_message;
                    // Zero results still run the add call above, then report that nothing new was
                    // imported.
                    if (results.Count > 0)
                    {
                        notify_message = string.Format("Imported {0} items", results.Count);
                    }
                    else
                    {
                        notify_message = "Imported 0 items - no new items contained within selected file or GPS source paths";
                    }

                    var win = new ConnectionTestDialog();
                    win.DisplayMessage(notify_message);
                    win.Title = "Import shoreline data";
                    win.SetHeading("Import shoreline data");
                    win.Owner = Application.Current.MainWindow;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowDialog();

                }
                catch (Exception e)
                {
                    MessageBoxHelper.ShowMessage("Error while importing", "Error while importing", e.Message, null, false);
                }
            }
        }

        /// <summary>
        /// Menu command that adds one candidate track to the project when chosen; it can always
        /// execute.
        /// </summary>
        internal sealed class AddTrackCommand : ICommand
        {
            private GPSDepthTrack _track;
            private Project _project;

            public AddTrackCommand(GPSDepthTrack track, Project project)
            {
                _track = track;
                _project = project;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                _project.AddTrack(_track);
            }
        }

        /// <summary>
        /// Menu command that removes one component track from the project when chosen; it can
        /// always execute.
        /// </summary>
        internal sealed class RemoveTrackCommand : ICommand
        {
            private GPSDepthTrack _track;
            private Project _project;

            public RemoveTrackCommand(GPSDepthTrack track, Project project)
            {
                _track = track;
                _project = project;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                _project.RemoveTrack(_track);
            }
        }
    }
}

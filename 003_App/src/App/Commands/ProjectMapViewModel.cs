/*
 * Builds and drives a WPF 3D view of a project's depth grid. TryBuildGeometry turns the grid into
 * mesh points and triangle indices, and BuildSurfaceModel wraps them in a textured surface visual
 * with a transform stack and the waypoint visual. The texture is a VisualBrush from MapBrushCore
 * that renders map layers onto a canvas. The same mesh bounds and geographic extent back the
 * conversions between mesh X/Y and longitude/latitude, which the mouse handlers use for the status
 * bar and waypoint placement. Rebuilds start from UpdateDepthGrid: on first read of _3DModel, from
 * RefreshIfBuilt, or when the project view model reports a matching property change.
 */
using LorroZo.ViewModels;
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using GeographicExtent = LorroZo.Core.Geo.Geometry.GeographicExtent;

namespace App.Commands
{
    public sealed class ProjectMapViewModel : ViewModelBase
    {
        /// <summary>
        /// Grid cells holding this value get mesh points only when TryBuildGeometry is called with
        /// uninterpolatabledata true. They are then placed at a fixed height and left out of MinZ
        /// and MaxZ.
        /// </summary>
        private const uint UninterpolatableDepth = 4294967294u;

        private static Point3D Zero = new Point3D(0, 0, 0);

        public bool isReady = true;

        /// <summary>
        /// Held in a field so the listener lives as long as this view model.
        /// PropertyChangedEventManager keeps only a weak reference to it, so the project view model
        /// does not keep this object alive.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> _projectListener;

        /// <summary>
        /// Model must be set before the listener is attached, because the handler and every
        /// geometry method read Model.DepthGrid.
        /// </summary>
        public ProjectMapViewModel(LorroZo.ViewModels.ProjectViewModel projectViewModel)
        {
            Model = projectViewModel.Model;
            ProjectViewModel = projectViewModel;

            _projectListener = new WeakEventListener<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>((sender, e) =>
            {
                // On the first watched property the background map is switched on if excluded
                // areas are shown as land. The whole surface is then rebuilt from the current
                // depth grid.
                if (e.PropertyName == ResourceStrings.GetString(1109208395))
                {
                    if (!ShowBackgroundMap && Model.ShowExcludedAsLand)
                    {
                        ShowBackgroundMap = true;
                    }
                    UpdateDepthGrid(Model.DepthGrid);
                    return;
                }

                // The second watched property is raised again under the same name, so bindings on
                // this view model see the change.
                if (e.PropertyName == ResourceStrings.GetString(1109135231))
                {
                    OnPropertyChanged(ResourceStrings.GetString(1109135231));
                }
            }));

            // An empty property name subscribes to every property change, and the handler above
            // picks out the names it needs.
            PropertyChangedEventManager.AddListener(projectViewModel, _projectListener, string.Empty);
        }

        /// <summary>
        /// Returns a new list on each call: the shaded relief export item, a separator, then the
        /// items supplied by the global undo manager. The export item is enabled only when the
        /// project has a shaded relief grid with an extent.
        /// </summary>
        public IEnumerable<object> BuildContextMenuItems(ContextMenu ctx)
        {
            List<object> temp = new List<object>();

            temp.Add(new MenuItem()
            {
                Header = ResourceStrings.GetString(1109133535),
                Command = new RelayCommand(this.HandleExportShadedRelief, this.CanHandleExportShadedRelief),
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/images/comfytb_picture_size_up_32.png")),
                    Height = 16,
                    Width = 16
                },
            });

            temp.Add(new Separator());

            // The undo items come from a shared static instance, so every map view shows the same
            // undo history.
            foreach (var q in global::Views.WaypointCollectionsViewModel.Instance.GlobalUndoManager.CreateMenuItems())
            {
                temp.Add(q);
            }
            return temp;
        }

        #region Fit Window
        /// <summary>
        /// The plotter subscribes to this delegate. FitWindowMethod invokes it when the FitWindow
        /// command runs.
        /// </summary>
        private FitWindowHandler _fitWindowEvent;

        // Raised to tell the plotter to fit the view to the map
        public FitWindowHandler FitWindowEvent
        {
            get { return _fitWindowEvent; }
            set { _fitWindowEvent = value; }
        }


        /// <summary>
        /// Each read creates a new command object, and the command has no can-execute check.
        /// </summary>
        public RelayCommand FitWindow
        {
            get
            {
                return new RelayCommand(HandleFitWindow);
            }
        }


        // Invokes the event that tells the plotter to fit to the map
        private void FitWindowMethod()
        {
            // When no plotter has set the handler, fitting the window does nothing.
            if (this.FitWindowEvent != null)
            {
                this.FitWindowEvent();
            }
        }
        #endregion



        #region 3D Plotter Controls

        /// <summary>
        /// Fixed flags that tell the plotter which tools to offer: select, pan and drop pin are on,
        /// the rest are off.
        /// </summary>
        public bool ShowSelect
        {
            get { return true; }
        }

        public bool ShowZoom
        {
            get { return false; }
        }

        public bool ShowPan
        {
            get { return true; }
        }

        public bool ShowCrop
        {
            get { return false; }
        }

        public bool ShowGenerateMap
        {
            get { return false; }
        }

        public bool ShowRuler
        {
            get { return false; }
        }

        public bool ShowDropPin
        {
            get { return true; }
        }

        public bool ShowDraw
        {
            get { return false; }
        }

        public bool ShowCalibrate
        {
            get { return false; }
        }

        public bool ShowMeasureHeight
        {
            get { return false; }
        }

        private eVisualPlotterMouseMode _visualPlotterMouseMode;
        /// <summary>
        /// Setting the mouse mode always raises a change notification, even when the value is
        /// unchanged.
        /// </summary>
        public eVisualPlotterMouseMode VisualPlotterMouseMode
        {
            get { return _visualPlotterMouseMode; }
            set
            {
                _visualPlotterMouseMode = value;
                OnPropertyChanged("VisualPlotterMouseMode");
            }
        }

        #endregion Plotter Controls


        #region Public Properties
        private Project _model;
        /// <summary>
        /// Plain field-backed property with no notification. The constructor sets it from the
        /// project view model and the geometry code reads its DepthGrid.
        /// </summary>
        public Project Model
        {
            get { return _model; }
            set { _model = value; }
        }
        /// <summary>
        /// Created on first read, so callers always get an instance.
        /// </summary>
        private TrackballTransformState _TrackballTransformStateHolder;
        public TrackballTransformState TrackballTransformStateHolder
        {
            get { return _TrackballTransformStateHolder ?? (_TrackballTransformStateHolder = new TrackballTransformState()); }
        }
        /// <summary>
        /// Palettes come from the application host, so every map view shares one collection.
        /// </summary>
        public NotifyingCollection<DepthPalette> PaletteCollection
        {
            get
            {
                return AppHost.Instance.DepthPalettes;
            }
        }

        /// <summary>
        /// Both SelectedPalette and LabelColors forward to the project view model and store nothing
        /// here. Their change notifications must come from there.
        /// </summary>
        public DepthPalette SelectedPalette
        {
            get
            {
                return ProjectViewModel.SelectedPalette;
            }
            set
            {
                ProjectViewModel.SelectedPalette = value;
            }
        }

        public ThemeMode LabelColors
        {
            get
            {
                return ProjectViewModel.ContourMapViewModel.LabelColors;
            }
            set
            {
                ProjectViewModel.ContourMapViewModel.LabelColors = value;
            }
        }

        /// <summary>
        /// MinZ and MaxZ hold the lowest and highest mesh Z of the last TryBuildGeometry run.
        /// BuildSurfaceModel uses their midpoint to centre the model vertically.
        /// </summary>
        private double _minz;
        public double MinZ
        {
            get { return _minz; }
            set
            {
                _minz = value;
                OnPropertyChanged(nameof(MinZ));
            }
        }
        private double _maxz;
        public double MaxZ
        {
            get { return _maxz; }
            set
            {
                _maxz = value;
                OnPropertyChanged(nameof(MaxZ));
            }
        }



        private LorroZo.ViewModels.ProjectViewModel _projectViewModel;
        public LorroZo.ViewModels.ProjectViewModel ProjectViewModel
        {
            get { return _projectViewModel; }
            private set { _projectViewModel = value; }
        }



        private WaypointViewModel3D _waypointCollectionViewModel;
        public WaypointViewModel3D WaypointCollectionViewModel3D
        {
            get { return _waypointCollectionViewModel; }
            private set
            {
                _waypointCollectionViewModel = value;
                OnPropertyChanged(nameof(WaypointCollectionViewModel3D));
            }
        }


        /// <summary>
        /// The name always comes from the model, and assignments are ignored.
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



        private ScaleTransform3D _zScaleTransform;
        /// <summary>
        /// Created lazily, so it is never null when read. BuildSurfaceModel puts this same instance
        /// last in the model's transform group, so changing ScaleZ stretches the built surface.
        /// </summary>
        public ScaleTransform3D ZScaleTransform
        {
            get
            {
                return _zScaleTransform ?? (_zScaleTransform = new ScaleTransform3D());
            }

            set
            {
                if (value != _zScaleTransform)
                {
                    _zScaleTransform = value;

                    OnPropertyChanged("ZScaleTransform");
                }
            }
        }

        private double _zScale = 1.0;
        /// <summary>
        /// Setting ZScale writes straight into the shared transform, so the visible exaggeration
        /// changes without a rebuild. ZScale 2 makes every depth look twice as deep.
        /// </summary>
        public double ZScale
        {
            get
            {
                return _zScale;
            }
            set
            {
                _zScale = value;

                if (ZScaleTransform != null)
                {
                    ZScaleTransform.ScaleZ = _zScale;
                    OnPropertyChanged("ZScale");
                }
            }
        }


        /// <summary>
        /// Animates the exaggeration back to 1 over 450 ms with an ease-in-out curve.
        /// </summary>
        public void AnimateZScaleToOne()
        {
            var duration = new Duration(TimeSpan.FromMilliseconds(450));
            // FillBehavior.Stop drops the animated value when the animation ends. The property
            // then falls back to its base value.
            var animation = new DoubleAnimation(ZScale, 1.0, duration) { FillBehavior = FillBehavior.Stop, EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut } };

            ZScaleTransform.BeginAnimation(ScaleTransform3D.ScaleZProperty, animation);

            // Sets the base value to 1 right away. While the animation runs it overrides this
            // value, and once it stops the surface stays at 1 instead of jumping back to the old
            // scale.
            ZScale = 1;
        }


        public RelayCommand ZScaleEqualsOneCommand
        {
            get
            {
                return new RelayCommand(this.HandleZScaleEqualsOne);
            }
        }

        /// <summary>
        /// _hasLoadedAtLeastOnce records that the model was requested, which RefreshIfBuilt checks.
        /// _init3DModel records that a depth grid update has started, so the getter builds only
        /// once.
        /// </summary>
        private bool _hasLoadedAtLeastOnce;
        private bool _init3DModel;

        private ModelVisual3D _modelVisual;
        /// <summary>
        /// The model root is created on first read, and that first read also builds the surface
        /// from the current depth grid.
        /// </summary>
        public ModelVisual3D _3DModel
        {
            get
            {
                if (_modelVisual == null)
                {
                    // Create the 3D Model
                    _modelVisual = new ModelVisual3D();
                }

                // The depth grid is loaded the first time the model is requested
                if (!_init3DModel)
                {
                    // UpdateDepthGrid sets _init3DModel before it raises a change for this
                    // property. A binding that reads the property again in response therefore does
                    // not start a second build.
                    UpdateDepthGrid(Model.DepthGrid);
                }
                _hasLoadedAtLeastOnce = true;
                return _modelVisual;
            }
        }
        /// <summary>
        /// Removes the surface and waypoint visuals but keeps the root and its transform. A later
        /// BuildSurfaceModel adds children again.
        /// </summary>
        public void ClearDepthVisual()
        {
            if (_modelVisual != null)
            {
                _modelVisual.Children.Clear();
            }
        }
        private string _MouseLatitude;
        public string MouseLatitude
        {
            get { return _MouseLatitude; }
            set
            {
                _MouseLatitude = value;
                OnPropertyChanged("MouseLatitude");
            }
        }

        private string _MouseLongitude;
        public string MouseLongitude
        {
            get { return _MouseLongitude; }
            set
            {
                _MouseLongitude = value;
                OnPropertyChanged("MouseLongitude");
            }
        }

        private string _MouseDepth;
        public string MouseDepth
        {
            get { return _MouseDepth; }
            set
            {
                _MouseDepth = value;
                OnPropertyChanged("MouseDepth");
            }
        }
        /// <summary>
        /// Null until the first surface build has created the waypoint view model.
        /// </summary>
        public WaypointMarker MouseOverWaypoint
        {
            get
            {
                return WaypointCollectionViewModel3D != null ? WaypointCollectionViewModel3D.MouseOverWaypoint : null;
            }
        }
        /// <summary>
        /// True only for the surface visual of the latest build. The point is not used, and a
        /// visual from an earlier build no longer matches.
        /// </summary>
        public bool IsSurfaceHit(ModelVisual3D tv, Point3D pnt)
        {
            return tv == _surfaceVisual;
        }
        /// <summary>
        /// Uses the last hover position on the surface in mesh coordinates. Y becomes latitude and
        /// X becomes longitude, so this does nothing until the mouse has been over the surface.
        /// </summary>
        public void AddWaypointAtMouse()
        {
            if (MouseOverPosition != null)
            {
                WaypointCollectionViewModel3D.WaypointViewModelManager.TryAddWaypointAt(this.LatitudeFromY(_mouseOverPosition.Value.Y), this.LongitudeFromX(_mouseOverPosition.Value.X));
            }

        }
        /// <summary>
        /// A hit on the surface updates the mouse position. Any other visual is treated as a
        /// waypoint. Hover waypoint changes happen only when foreground is false, and a null visual
        /// is ignored.
        /// </summary>
        public void HandleMouseOver(ModelVisual3D tv, Point3D pnt, bool foreground)
        {
            if (tv != null)
            {
                if (tv == _surfaceVisual)
                {
                    MouseOverPosition = pnt;

                    if (!foreground)
                    {
                        // a mouse position change that isn't a waypoint hover change clears the hovered waypoint
                        WaypointCollectionViewModel3D.UpdateMouseOverWaypoint(null);
                    }
                }
                else
                {
                    // Waypoint
                    if (!foreground)
                    {
                        WaypointCollectionViewModel3D.UpdateMouseOverWaypoint(tv);
                    }
                }
            }
        }

        /// <summary>
        /// Waypoints start locked.
        /// </summary>
        private bool _lockWaypointsInPlace = true;
        public bool LockWaypoints
        {
            get { return _lockWaypointsInPlace; }
            set { _lockWaypointsInPlace = value; OnPropertyChanged("LockWaypoints"); }
        }


        private Point3D? _mouseOverPosition;
        /// <summary>
        /// Each assignment pushes a lat/long and depth to the status bar, and a null position sends
        /// a null location and depth 0.
        /// </summary>
        public Point3D? MouseOverPosition
        {
            get { return _mouseOverPosition; }
            set
            {
                _mouseOverPosition = value;

                Point? mop2d = null;

                double depth = 0.0;
                if (_mouseOverPosition != null)
                {
                    // The location is reported only inside [0, SizeX) by [0, SizeY). This assumes
                    // the mesh starts at the origin, because Bounds.X and Bounds.Y are not added
                    // to the limits.
                    if (_mouseOverPosition.Value.X >= 0 && _mouseOverPosition.Value.X < Bounds.SizeX && _mouseOverPosition.Value.Y >= 0 && _mouseOverPosition.Value.Y < Bounds.SizeY)
                    {
                        // location in lat/long
                        mop2d =
                            new Point(
                                this.LongitudeFromX(_mouseOverPosition.Value.X),
                                this.LatitudeFromY(_mouseOverPosition.Value.Y)
                                );
                    }
                    // Mesh Z is the depth divided by 100 and negated, so this gives back a
                    // positive depth. Z -2.5 reports 250.
                    depth = Math.Abs((_mouseOverPosition.Value.Z * 100));
                }

                ApplicationShell.StatusBarViewModel.UpdateMousePosition(mop2d);
                ApplicationShell.StatusBarViewModel.Depth = depth;
            }
        }


        /// <summary>
        /// Rebuilds only if the 3D model has already been requested. Before that, the first read of
        /// _3DModel builds it anyway.
        /// </summary>
        public void RefreshIfBuilt()
        {
            if (_hasLoadedAtLeastOnce)
            {
                UpdateDepthGrid(Model.DepthGrid);
            }
        }

        /// <summary>
        /// Always raises _3DModel, even when no geometry could be built and the previous surface
        /// stays.
        /// </summary>
        public void UpdateDepthGrid(gridded_depth_data dg)
        {
            // Set first so the _3DModel getter, read from the notification below, does not start
            // another build.
            _init3DModel = true;

            Point3DCollection positionCollection;
            Int32Collection triangleCollection;

            // If there is no grid, extent or usable cell, the previous surface stays in place, but
            // _3DModel is still raised.
            if (TryBuildGeometry(dg, out positionCollection, out triangleCollection, ProjectViewModel.ShowExcludedAsLand))
            {
                BuildSurfaceModel(positionCollection, triangleCollection);
            }

            OnPropertyChanged(nameof(_3DModel));
        }



        // Builds the mesh points and triangle indices for the depth grid
        public bool TryBuildGeometry(gridded_depth_data dg, out Point3DCollection positionCollection, out Int32Collection triangleCollection, bool uninterpolatabledata)
        {
            // With no grid or extent, both outputs are null and MinZ and MaxZ are left unchanged.
            if (dg == null || dg.extent == null)
            {
                positionCollection = null;
                triangleCollection = null;
                return false;
            }

            // Create a Point3D collection to store each corner of the Mesh
            List<Point3D> meshPointList = new List<Point3D>();

            int idctr = 0;

            int width = dg.width;
            int height = dg.height;

            // Maps each grid cell to its index in meshPointList. Cells that got no point keep 0,
            // which is why the triangle pass below checks the same skip rules before reading an
            // index.
            int[,] ids = new int[width, height];

            double minz;
            double maxz;

            // min and max z for the entire dataset
            minz = double.MaxValue;
            maxz = double.MinValue;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Cells equal to uint.MaxValue never get a point, whatever the flag says.
                    if (dg.depth_grid[x, y] != uint.MaxValue)
                    {
                        // Points are added in row-major order, y outer and x inner. On a 2x2 grid
                        // with every cell valid, (0,0)=0, (1,0)=1, (0,1)=2 and (1,1)=3.
                        if (uninterpolatabledata || (dg.depth_grid[x, y] != UninterpolatableDepth))
                        {
                            // Create 3D Point
                            double depthval = DepthConverter.convert(dg.depth_grid[x, y]) / 100.0 * -1;

                            // The converter's result is divided by 100 and negated, so a result of
                            // 250 gives Z -2.5. Only these regular cells widen the Z range.
                            if (dg.depth_grid[x, y] != UninterpolatableDepth)
                            {
                                minz = Math.Min(minz, depthval);
                                maxz = Math.Max(maxz, depthval);
                            }
                            else
                            {
                                // UninterpolatableDepth cells are placed at the shallowest
                                // populated depth, or at 0 if that depth is positive.
                                // min_populated_z -300 gives Z 3.0.
                                depthval = Math.Min(0, dg.min_populated_z) / -100.0;
                            }

                            meshPointList.Add(new Point3D(x, y, depthval));

                            ids[x, y] = idctr++;
                        }
                    }
                }
            }

            // When no regular cell was found, these stay at double.MaxValue and double.MinValue.
            MinZ = minz;
            MaxZ = maxz;

            // Create a Triangles collection
            List<MeshTriangle> trianglesList = new List<MeshTriangle>();

            // For all polygons
            for (int i = 0; i < height; ++i)
            {
                // Each cell is a quad made of itself and its right, upper-right and upper
                // neighbours, collected in that order. Cells in the last column or row lack
                // neighbours and gather at most two corners, so they make no triangles.
                for (int j = 0; j < width; ++j)
                {
                    // Calculate and create polygons
                    List<int> pointPosition = new List<int>();


                    // bottom left
                    if (dg.depth_grid[j, i] != uint.MaxValue)
                    {
                        if (uninterpolatabledata || (dg.depth_grid[j, i] != UninterpolatableDepth))
                        {
                            pointPosition.Add(ids[j, i]);
                        }
                    }

                    // bottom right
                    if (j < width - 1)
                        if (dg.depth_grid[j + 1, i] != uint.MaxValue)
                        {
                            if (uninterpolatabledata || (dg.depth_grid[j + 1, i] != UninterpolatableDepth))
                            {
                                pointPosition.Add(ids[j + 1, i]);
                            }
                        }

                    // top right
                    if (j < width - 1)
                        if (i < height - 1)
                            if (dg.depth_grid[j + 1, i + 1] != uint.MaxValue)
                            {
                                if (uninterpolatabledata || (dg.depth_grid[j + 1, i + 1] != UninterpolatableDepth))
                                {
                                    pointPosition.Add(ids[j + 1, i + 1]);
                                }
                            }

                    // top left
                    if (i < height - 1)
                        if (dg.depth_grid[j, i + 1] != uint.MaxValue)
                        {
                            if (uninterpolatabledata || (dg.depth_grid[j, i + 1] != UninterpolatableDepth))
                            {
                                pointPosition.Add(ids[j, i + 1]);
                            }
                        }

                    // Three usable corners give one triangle. With four corners the quad is split
                    // along the bottom-left to top-right diagonal. For the 2x2 example that gives
                    // (0,1,3) and (3,2,0).
                    if (pointPosition.Count > 2)
                    {
                        MeshTriangle triangle3d1 = new MeshTriangle();
                        triangle3d1.P1 = pointPosition[0];
                        triangle3d1.P2 = pointPosition[1];
                        triangle3d1.P3 = pointPosition[2];
                        trianglesList.Add(triangle3d1);

                        if (pointPosition.Count == 4)
                        {
                            MeshTriangle triangle3d2 = new MeshTriangle();
                            triangle3d2.P1 = pointPosition[2];
                            triangle3d2.P2 = pointPosition[3];
                            triangle3d2.P3 = pointPosition[0];
                            trianglesList.Add(triangle3d2);
                        }
                    }
                }
            }

            // Both collections are built even when the lists are empty. The return value tells the
            // caller whether there is anything to show.
            GenerateMesh(trianglesList, meshPointList, out positionCollection, out triangleCollection);
            // An all-skipped grid gives no mesh: its empty bounds have no size to place.
            return meshPointList.Count > 0;
        }

        /// <summary>
        /// State from the latest BuildSurfaceModel: the material, the hit-testable surface visual,
        /// the mesh, the geographic extent the mesh covers, and the texture coordinates.
        /// </summary>
        private MaterialGroup _frontMaterial;
        private ModelVisual3D _surfaceVisual;
        private MeshGeometry3D _mesh;
        private GeographicExtent _globalExtent;
        private PointCollection _mapTextureCoordinatesCore;
        private readonly object _lock3dmodel = new object();
        private double _modelOffsetX;
        private double _modelOffsetY;

        public GeographicExtent ModelExtent
        {
            get
            {
                return _globalExtent;
            }
        }

        public double ModelCenterX
        {
            get
            {
                return _modelOffsetX;
            }
            private set
            {
                _modelOffsetX = value;
            }
        }

        public double ModelCenterY
        {
            get
            {
                return _modelOffsetY;
            }
            private set
            {
                _modelOffsetY = value;
            }
        }
        /// <summary>
        /// Replaces the surface in the shared root visual and sets up the transforms and waypoints.
        /// Concurrent calls are serialised on _lock3dmodel.
        /// </summary>
        public void BuildSurfaceModel(Point3DCollection positionCollection, Int32Collection triangleCollection)
        {
            lock (_lock3dmodel)
            {

                Model3DGroup model3dg = new Model3DGroup();

                // Mesh
                _mesh = new MeshGeometry3D();
                // Positions must be set before GenerateMap, because the map brush reads
                // _mesh.Bounds to pick its viewbox. GenerateMap also creates _frontMaterial, which
                // the GeometryModel3D below needs.
                this.SurfaceMesh = _mesh;

                _mesh.Positions = positionCollection;
                GenerateMap(positionCollection);
                _mesh.TriangleIndices = triangleCollection;

                Rect offsetrect;

                // Gives the mesh's position and size as fractions of the grid, shifted by half a
                // cell. With width 100, mesh X 0, resolution 2 and width_m 200, X is 0.005.
                offsetrect = new Rect
                {
                    X = _mesh.Bounds.X / Model.DepthGrid.width + Model.DepthGrid.resolution / 2.0 / Model.DepthGrid.width_m,    // actual upper left point of the inner grid
                    Y = _mesh.Bounds.Y / Model.DepthGrid.height + Model.DepthGrid.resolution / 2.0 / Model.DepthGrid.height_m,

                    Width = _mesh.Bounds.SizeX / Model.DepthGrid.width,
                    Height = _mesh.Bounds.SizeY / Model.DepthGrid.height
                };

                // Longitudes grow with X. Latitude is measured from the far edge, because grid Y
                // and latitude run opposite ways. A fraction Y 0 with height 1 sets minLat to the
                // extent's MinLatitude.
                var minLon = Model.DepthGrid.extent.MinLongitude + offsetrect.X * Model.DepthGrid.extent.Width;
                var maxLon = minLon + offsetrect.Width * Model.DepthGrid.extent.Width;
                var minLat = Model.DepthGrid.extent.MinLatitude + (1.0 - (offsetrect.Y + offsetrect.Height)) * Model.DepthGrid.extent.Height;
                var maxLat = minLat + offsetrect.Height * Model.DepthGrid.extent.Height;

                _globalExtent = new GeographicExtent(minLon, minLat, maxLon, maxLat);

                // The centre of the mesh bounds in grid units. The scale below pivots on it and
                // the translate moves it to the origin.
                ModelCenterX = Bounds.X + Bounds.SizeX / 2.0;
                ModelCenterY = Bounds.Y + Bounds.SizeY / 2.0;

                // The back faces get a plain gray material, so the underside of the surface is
                // still visible.
                model3dg.Children.Add(new GeometryModel3D(_mesh, _frontMaterial) { BackMaterial = new DiffuseMaterial(Brushes.Gray) });

                this._surfaceVisual = new ModelVisual3D();
                this._surfaceVisual.Content = model3dg;



                // Map
                Transform3DGroup transforms = new Transform3DGroup();

                // Scales grid steps by the resolution and flips Y, keeping the centre fixed so the
                // translate below still moves the centre to the origin.
                transforms.Children.Add(new ScaleTransform3D(Model.DepthGrid.resolution, Model.DepthGrid.resolution * -1.0, 1, ModelCenterX, ModelCenterY, 0.0));

                // Keep it centered
                transforms.Children.Add(new TranslateTransform3D(-ModelCenterX, -ModelCenterY, (MaxZ + MinZ) / -2.0));
                // Transform3DGroup applies its children in order, so the Z exaggeration comes
                // after centring and scales about the vertical middle. MinZ -10 and MaxZ -2 shift
                // Z by +6, which gives -4..4 before scaling.
                ZScaleTransform.ScaleZ = _zScale;
               
                transforms.Children.Add(ZScaleTransform);

                // The same root visual is reused across rebuilds, so anything already bound to
                // _3DModel keeps showing the new content.
                if (_modelVisual == null)
                {
                    _modelVisual = new ModelVisual3D();
                }
                else
                {
                    _modelVisual.Children.Clear();
                }

                _modelVisual.Transform = transforms;

                _modelVisual.Children.Add(this._surfaceVisual);

                // The waypoint view model is created once and kept. Each rebuild syncs it and adds
                // its visual back, since the clear above removed it.
                if (WaypointCollectionViewModel3D == null)
                {
                    WaypointCollectionViewModel3D = new WaypointViewModel3D(this);
                }

                WaypointCollectionViewModel3D.PartialSync();
                _modelVisual.Children.Add(WaypointCollectionViewModel3D.ModelVisualWaypoints);
            }
        }

        // Texture coordinates that colour the mesh by depth
        internal PointCollection BuildTextureCoordinates(gridded_depth_data dg, Point3DCollection positionCollection, ShadingStyle colourScheme)
        {
            // Each vertex gets a u coordinate with v 0, and u is 1 minus the vertex depth's
            // relative position in the colour range.
            PointCollection mcolormap = new PointCollection(positionCollection.Count);

            double maxscalez = dg.max_populated_z;
            double minscalez = dg.min_populated_z;

            // When a display range is set, it replaces the grid's populated range as the colour
            // scale.
            if (ProjectViewModel.ContourMapViewModel.DepthDisplayRange)
            {
                maxscalez = ProjectViewModel.ContourMapViewModel.DepthDisplayMaximumCM;
                minscalez = ProjectViewModel.ContourMapViewModel.DepthDisplayMinimumCM;
            }




            // Gradient mode, or no contour lines: depth comes from -Z*100 and is clamped to the
            // scale. With scale 0..1000 and Z -2.5, depth 250 gives rel_dist 0.25 and u 0.75.
            if (colourScheme == ShadingStyle.Gradient || ProjectViewModel.ContourMapViewModel.MajorContourLines == null || ProjectViewModel.ContourMapViewModel.MajorContourLines.Count == 0)
            {
                foreach (Point3D p in positionCollection)
                {
                    double rel_dist = Math.Max(0.0, Math.Min(1.0, (p.Z * -100.0 - minscalez) / (maxscalez - minscalez)));

                    mcolormap.Add(new Point(Math.Max(0.0, Math.Min(1.0, 1 - rel_dist)), 0));
                }
            }
            else
            {
                // the contour lines are used as a discrete color map

                IEnumerable<ContourLine> contoursToUse = ProjectViewModel.ContourMapViewModel.MajorContourLines;

                // Contour depths are made unique and sorted so BinarySearch can use them.
                List<double> depthvals = new List<double>();

                foreach (var q in contoursToUse)
                {
                    if (!depthvals.Contains(q.Depth_cm))
                    {
                        depthvals.Add(q.Depth_cm);
                    }
                }

                depthvals.Sort();

                // In case the scale max is beyond the deepest contour, add one more contour step at the end
                if (depthvals.Count > 0 && maxscalez > depthvals[depthvals.Count - 1])
                {
                    // Adds one contour spacing, converted to centimetres, past the deepest line so
                    // depths beyond it get their own band.
                    depthvals.Add(depthvals[depthvals.Count - 1] + DepthUnitsHelper.UserDepthToCentimeters(ProjectViewModel.ContourMapViewModel.ContourSpacing, LorroZo.eDepthUnitsSetting.Undefined));
                }

                if (ProjectViewModel.ContourMapViewModel.DepthDisplayRange)
                {
                    // BinarySearch returns the index of an exact match, or the complement of the
                    // insertion index. The complement turns a miss into the index of the first
                    // larger depth. The display minimum becomes minscalez here.
                    int sliderRangeOverrideMax = depthvals.BinarySearch(ProjectViewModel.ContourMapViewModel.DepthDisplayMinimumCM);
                    if (sliderRangeOverrideMax < 0)
                    {
                        sliderRangeOverrideMax = ~sliderRangeOverrideMax;
                    }

                    //Find where max depth falls on slider
                    int sliderRangeOverrideMin = depthvals.BinarySearch(ProjectViewModel.ContourMapViewModel.DepthDisplayMaximumCM);
                    if (sliderRangeOverrideMin < 0)
                    {
                        // A missing display maximum goes one step past its insertion point. For
                        // depths [100,200,300], a maximum of 250 gives index 3, which is out of
                        // range.
                        sliderRangeOverrideMin = ~sliderRangeOverrideMin + 1;
                    }


                    // The scale is clamped to contour depths only when both indexes fall inside
                    // the list. Otherwise the display-range values set earlier are kept.
                    if (sliderRangeOverrideMin >= 0 && sliderRangeOverrideMin < depthvals.Count && sliderRangeOverrideMax >= 0 && sliderRangeOverrideMax < depthvals.Count)
                    {
                        //adjust max and min so all values greater than the display range color the same as the overridden max
                        maxscalez = depthvals[sliderRangeOverrideMin];
                        //adjust max and min so all values less than the display range color the same as the overridden min
                        minscalez = depthvals[sliderRangeOverrideMax];
                    }
                }
                else
                {
                    // With no display range, the scale runs from the shallowest to the deepest
                    // contour, the added step included.
                    maxscalez = depthvals[depthvals.Count - 1];
                    minscalez = depthvals[0];
                }


                foreach (Point3D m in positionCollection)
                {
                    int _ind;

                    // Each vertex depth is snapped to the first contour depth at or beyond it,
                    // giving flat colour bands. With [100,200,300], depth 150 maps to 200 and u
                    // becomes 0.5.
                    int searchindex = depthvals.BinarySearch(m.Z * -100.0);
                    // index of the first element that is larger than value


                    if (searchindex < 0)
                    {
                        _ind = ~searchindex;
                    }
                    else
                    {
                        _ind = searchindex;
                    }



                    // Depths past the last contour take the last band.
                    _ind = Math.Max(0, Math.Min(depthvals.Count - 1, _ind));


                    double rel_dist = Math.Max(0.0, Math.Min(1.0, (depthvals[_ind] - minscalez) / (maxscalez - minscalez)));

                    mcolormap.Add(new Point(Math.Max(0.0, Math.Min(1.0, 1 - rel_dist)), 0));
                }
            }
            return mcolormap;
        }

        // generates a fresh mesh geometry from the required information
        internal MeshGeometry3D CreateMeshGeometry(gridded_depth_data gg, bool ue, ShadingStyle gps)
        {
            // Builds a separate mesh with depth colouring, for callers such as the shaded relief
            // export, without touching the displayed surface. It still updates MinZ and MaxZ
            // through TryBuildGeometry.
            if (gg == null)
            {
                return null;
            }

            Point3DCollection positionCollection;
            Int32Collection triangleCollection;

            // The success flag is not checked. A grid without an extent leaves both collections
            // null.
            TryBuildGeometry(gg, out positionCollection, out triangleCollection, ue);


            MeshGeometry3D mc = new MeshGeometry3D();


            mc.Positions = positionCollection;
            mc.TriangleIndices = triangleCollection;
            mc.TextureCoordinates = BuildTextureCoordinates(gg, positionCollection, gps);

            return mc;
        }





        public void ShowShadedReliefExport()
        {
            // The shading style is 1 when ColourMode is 0, and 0 for any other ColourMode.
            ShadedReliefContext gei = new ShadedReliefContext(ProjectViewModel, (ShadingStyle)
                ((int)Model.ColourMode != 0 ? 0 : 1));

            ShadedReliefExportWindow asr = new ShadedReliefExportWindow()
            {
                DataContext = gei,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };

            // Modal: this call blocks until the export window closes.
            asr.ShowDialog();

        }

        /// <summary>
        /// Each read returns a new command with its own can-execute check.
        /// </summary>
        public RelayCommand ExportShadedRelief
        {
            get
            {
                return new RelayCommand(param => ShowShadedReliefExport(), CanExportShadedRelief);
            }
        }


        /// <summary>
        /// Before any surface is built this is a zero-sized box, and the coordinate conversions
        /// below then return 0.
        /// </summary>
        public Rect3D Bounds
        {
            get
            {
                if (_mesh != null)
                {
                    return _mesh.Bounds;
                }
                else
                {
                    return new Rect3D();
                }
            }
        }
        public double LatitudeFromY(double x)
        {
            if (_globalExtent != null && Bounds.SizeY != 0)
            {
                // Y grows against latitude: the lowest Y maps to the top latitude. With Bounds.Y
                // 0, SizeY 100, MinLatitude 10 and height 1, y 25 gives 10.75.
                return _globalExtent.MinLatitude + (((this.Bounds.SizeY) - (x - this.Bounds.Y)) / this.Bounds.SizeY * _globalExtent.Height);
            }
            else
            {
                return 0;
            }
        }

        public double LongitudeFromX(double x)
        {
            if (_globalExtent != null && Bounds.SizeX != 0)
            {
                // Linear in X: X at Bounds.X gives MinLongitude, and X at the far edge gives
                // MinLongitude plus the extent width.
                return _globalExtent.MinLongitude + ((x - this.Bounds.X) / Bounds.SizeX * _globalExtent.Width);
            }
            else
            {
                return 0;
            }
        }

        public double YFromLatitude(double lat)
        {
            if (_globalExtent != null && Bounds.SizeY != 0)
            {
                // The inverse of LatitudeFromY, capped one unit short of the far Y edge so the
                // result stays on the last row. There is no lower cap.
                return Math.Min(Bounds.Y + Bounds.SizeY - 1, Bounds.Y + Bounds.SizeY - ((lat - _globalExtent.MinLatitude) / _globalExtent.Height * Bounds.SizeY));
            }
            else
            {
                return 0;
            }
        }

        public double XFromLongitude(double lon)
        {
            if (_globalExtent != null && Bounds.SizeX != 0)
            {
                // The inverse of LongitudeFromX with the same one-unit cap at the far X edge.
                return Math.Min(Bounds.X + Bounds.SizeX - 1, Bounds.X + ((lon - _globalExtent.MinLongitude) / _globalExtent.Width * Bounds.SizeX));
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Reading _3DModel may build the surface first. The checks make adding or removing
        /// idempotent, and a null child is ignored.
        /// </summary>
        private void Set3DModelChildVisibility(ModelVisual3D c, bool isVisible)
        {
            if (isVisible && c != null && _3DModel != null && !_3DModel.Children.Contains(c))
            {
                _3DModel.Children.Add(c);
            }
            else if (!isVisible && c != null && _3DModel != null && _3DModel.Children.Contains(c))
            {
                _3DModel.Children.Remove(c);
            }
        }


        /// <summary>
        /// Refers to the mesh of the latest BuildSurfaceModel and is replaced on each rebuild.
        /// </summary>
        public MeshGeometry3D SurfaceMesh { get; private set; }

        /// <summary>
        /// Copies the points into a pre-sized WPF collection in the same order, so the ids stored
        /// during TryBuildGeometry are valid triangle indices.
        /// </summary>
        private void GenerateMesh(List<MeshTriangle> trianglesList, List<Point3D> meshPointList, out Point3DCollection positionCollection, out Int32Collection triangleCollection)
        {
            // Add positions
            positionCollection = new Point3DCollection(meshPointList.Count);
            foreach (Point3D point in meshPointList)
            {
                positionCollection.Add(point);
            }

            // Add Triangle indexes
            triangleCollection = new Int32Collection(trianglesList.Count * 3);
            // Each triangle adds three indices in P1, P2, P3 order, which keeps its winding and so
            // which side is the front face.
            foreach (MeshTriangle triangle3D in trianglesList)
            {
                triangleCollection.Add(triangle3D.P1);
                triangleCollection.Add(triangle3D.P2);
                triangleCollection.Add(triangle3D.P3);
            }
        }

        /// <summary>
        /// Texture coordinates are the vertices' grid X and Y. The brush's viewbox, given as
        /// fractions, decides which part of the map canvas they cover.
        /// </summary>
        private void GenerateMap(Point3DCollection positionCollection)
        {
            // A new collection is made on each build, and SetBitmap assigns it to the current
            // mesh.
            _mapTextureCoordinatesCore = (new PointCollection(positionCollection.Count));

            foreach (var position in positionCollection)
            {
                _mapTextureCoordinatesCore.Add(new Point(position.X, position.Y));
            }
            SetBitmap();
        }

        /// <summary>
        /// Builds a new map brush on each call and swaps it into the shared MaterialGroup, so the
        /// material object stays the same across rebuilds.
        /// </summary>
        private void SetBitmap()
        {
            DiffuseMaterial material = new DiffuseMaterial(MapBrush);

            if (_frontMaterial == null)
            {
                _frontMaterial = new MaterialGroup();
            }

            _frontMaterial.Children.Clear();
            _frontMaterial.Children.Add(material);

            _mesh.TextureCoordinates = _mapTextureCoordinatesCore;
        }





        public ImageAggregatorService ImageAggregator
        {
            get { return ProjectViewModel.ContourMapViewModel.ImageAggregator; }
        }

        /// <summary>
        /// The background map view model from the latest MapBrushCore call. ShowBackgroundMap
        /// forwards to it.
        /// </summary>
        private BackgroundMapViewModel _mapVisual;

        bool _ShowBackgroundMap = true;
        /// <summary>
        /// The value is stored even before a map exists. MapBrushCore then applies false to each
        /// new map view model.
        /// </summary>
        public bool ShowBackgroundMap
        {
            get { return _ShowBackgroundMap; }
            set
            {
                _ShowBackgroundMap = value;

                if (_mapVisual != null)
                {
                    _mapVisual.ShowBackgroundMap = value;
                }

                OnPropertyChanged("ShowBackgroundMap");
            }
        }
        /// <summary>
        /// Renders the map layers onto an off-screen canvas and wraps it in a cached VisualBrush.
        /// The mask and resolution arguments are not read.
        /// </summary>
        private Brush MapBrushCore(bool mask, bool resolution)
        {
            MapCanvas g = new MapCanvas()
            {
                Background = Brushes.Transparent,
            };

            // The canvas scale comes from the geometric mean of the grid's size. When width_m or
            // height_m is 0, no brush is made and the material gets a null brush.
            double gridSize = Math.Sqrt(Model.DepthGrid.width_m * Model.DepthGrid.height_m);
            if (gridSize == 0)
            {
                return null;
            }

            // The scale is clamped to 0.5..15. For 400 by 100 the mean is 200, the scale is 10,
            // and the canvas is 4000 by 1000.
            double scale = Math.Max(0.5, Math.Min(2000.0 / gridSize, 15.0));

            g.Width = Model.DepthGrid.width_m * scale;
            g.Height = Model.DepthGrid.height_m * scale;
            g.SnapsToDevicePixels = true;
            g.UseLayoutRounding = true;

            // The layers are added with the keys given. The grid layer is the only extent
            // provider.
            LayerStack _om = new LayerStack();

            _om.AddLayer(40, new ImageOverlayLayer(ProjectViewModel.ImageOverlayManager.BackgroundImages, null, false) { ExtentProvider = false });
            _om.AddLayer(60, new ImageOverlayLayer(ProjectViewModel.ImageOverlayManager.OverlayImages, null, false) { ExtentProvider = false });

            IsoAreaLayer isoAreas = new IsoAreaLayer(ProjectViewModel.ContourMapViewModel.IsoAreas, ProjectViewModel.ContourMapViewModel, false);
            _om.AddLayer(45, new ContourLabelLayer(ProjectViewModel.ContourMapViewModel, false, false));
            _om.AddLayer(45, isoAreas);
            _om.AddLayer(50, new LegendLayer(ProjectViewModel.ContourMapViewModel));


            // Grid 
            var hpp = new TileLayer(ProjectViewModel.ContourMapViewModel, 1, 16, false, false, false, true) { ExtentProvider = true };

            _om.AddLayer(80, hpp);

            // Measuring and arranging by hand gives the canvas a size, since it is never placed in
            // a window before the VisualBrush draws it.
            g.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            Size size = g.DesiredSize;

            g.Arrange(new Rect(new Point(), size));

            // A new map view model is made on each brush build, and the earlier one is dropped.
            this._mapVisual = new BackgroundMapViewModel(_om, false, 2, false, null);

            if (!ShowBackgroundMap)
            {
                _mapVisual.ShowBackgroundMap = false;
            }

            g.LayerHost.DataContext = _mapVisual;

            // The same fractional rectangle as in BuildSurfaceModel, so the brush shows the map
            // area matching the mesh's extent.
            Rect vbr = new Rect()
            {
                X = (_mesh.Bounds.X) / Model.DepthGrid.width + Model.DepthGrid.resolution / 2.0 / Model.DepthGrid.width_m,
                Y = (_mesh.Bounds.Y) / Model.DepthGrid.height + Model.DepthGrid.resolution / 2.0 / Model.DepthGrid.height_m,
                Width = (_mesh.Bounds.SizeX) / Model.DepthGrid.width,
                Height = (_mesh.Bounds.SizeY) / Model.DepthGrid.height
            };


            VisualBrush vb = new VisualBrush(g)
            {
                TileMode = TileMode.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                Viewbox = vbr,
            };


            // The brush content is cached and re-rendered only when its on-screen scale drops
            // below half or goes above double the cached scale.
            RenderOptions.SetCachingHint(vb, CachingHint.Cache);
            RenderOptions.SetCacheInvalidationThresholdMinimum(vb, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMaximum(vb, 2.0);

            return vb;
        }
        /// <summary>
        /// Each read builds a new canvas, layer stack and brush.
        /// </summary>
        public Brush MapBrush
        {
            get
            {
                return MapBrushCore(true, true);
            }
        }



        // Commands

        private void HandleExportShadedRelief(object param)
        {

            ShowShadedReliefExport();
        }



        /// <summary>
        /// Both can-execute checks use the same test: the project needs a shaded relief grid with
        /// an extent.
        /// </summary>
        private bool CanHandleExportShadedRelief(object param)
        {
            return Model.ShadedReliefDepthGrid != null && Model.ShadedReliefDepthGrid.extent != null;
        }

        private void HandleFitWindow(object param)
        {
            FitWindowMethod();
        }

        private void HandleZScaleEqualsOne(object param)
        {
            AnimateZScaleToOne();
        }

        private bool CanExportShadedRelief(object param)
        {
            return Model.ShadedReliefDepthGrid != null && Model.ShadedReliefDepthGrid.extent != null;
        }

        #endregion



    }
}

/*
 * Turns a project's depth grid into a WPF 3D surface with a map texture and waypoints, and
 * converts between mesh coordinates and latitude/longitude for mouse feedback. BuildModel runs the
 * static BuildTriangleMesh and, when it yields vertices, ApplyMesh. ApplyMesh wraps the mesh in a
 * centred, Y-flipped, Z-scalable transform, derives the model's geographic extent and attaches the
 * waypoint layer. The texture comes from MapBrush, which renders the contour map view's layer list
 * onto an off-screen canvas and mirrors later changes to that list through a weak collection
 * listener. The _3DModel getter builds on its first read, and RefreshModel rebuilds only after
 * that read has happened.
 */
using System;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using LorroZo.Models;
using LorroZo.ViewModels;
using LorroZo.UserControls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections;
using System.Collections.Specialized;
using Point = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using LorroZo.Core.Geo.Geometry;
using Rect3D = System.Windows.Media.Media3D.Rect3D;
using WeakEventManager = System.Windows.WeakEventManager;
using System.Windows.Controls;

namespace Views
{
    /// <summary>
    /// Geometry built here stays in grid index space (x = column, y = row) until the transform
    /// assembled in ApplyMesh scales it by the grid resolution.
    /// </summary>
    public sealed class DepthModelViewModel : ViewModelBase3
    {
        private readonly Plot3DController _VisualProvider;
        /// <summary>
        /// Kept in a field because the weak event manager holds the listener only weakly; without
        /// this reference it could be collected and notifications would stop.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> _projectViewModelListener;
        private TrackballState _TrackballTransformStateHolder;
        /// <summary>
        /// Lowest and highest vertex heights found by ComputeDepthRange on each ApplyMesh; their
        /// midpoint is moved to z = 0.
        /// </summary>
        private double _MinZ;
        private double _MaxZ;
        /// <summary>
        /// Created on the first ApplyMesh and reused afterwards; the mouse-over and waypoint
        /// methods dereference it directly, so they need a built mesh first.
        /// </summary>
        private WaypointLayer3D _WaypointCollectionViewModel3D;
        /// <summary>
        /// One shared instance, added as the last child of every new transform group, so ZScale and
        /// its animation act on the current model.
        /// </summary>
        private ScaleTransform3D _ZScaleTransform;
        private double _ZScale = 1;
        /// <summary>
        /// Set once the _3DModel getter has been read; RefreshModel rebuilds only when it is true.
        /// </summary>
        private bool _3D_Model_populated;
        /// <summary>
        /// Set by BuildModel before building, so the _3DModel getter starts a build at most once on
        /// its own.
        /// </summary>
        private bool _3D_Model_assigned;
        private ModelVisual3D _3D_Model;
        private string _MouseLatitude;
        private string _MouseLongitude;
        private string _MouseDepth;
        /// <summary>
        /// Last hit point on the surface in mesh space, or null.
        /// </summary>
        private Point3D? _MouseOverPosition;
        /// <summary>
        /// Created by UpdateTextureBrush and refilled with a new map material on every rebuild;
        /// ApplyMesh hands it to the surface geometry after it has been filled.
        /// </summary>
        private MaterialGroup TextureMaterialGroup;
        /// <summary>
        /// Replaced on each ApplyMesh, so identity comparisons against it match only the latest
        /// surface.
        /// </summary>
        private ModelVisual3D surfaceModel;
        /// <summary>
        /// Latitude/longitude range covered by the mesh bounds, set in ApplyMesh and read by the
        /// To* conversions.
        /// </summary>
        private GeographicExtent _ModelExtent;
        /// <summary>
        /// Taken only by ApplyMesh, so two rebuilds cannot interleave their writes to the mesh,
        /// extent and model children.
        /// </summary>
        private readonly object modelLock = new object();
        private MeshGeometry3D _SurfaceMesh;
        /// <summary>
        /// Raw (x, y) of each vertex, one entry per position, in the same order as the positions.
        /// </summary>
        private PointCollection _TextureCoordinates;
        /// <summary>
        /// Recreated by each Get3DBrushFromCurrentDepths call; only the latest provider receives
        /// ShowBackgroundMap changes.
        /// </summary>
        private GeoPlotterVisualProvider _VisualProviderControllerMap;
        private bool _showBackgroundMap = true;
        /// <summary>
        /// Recreated with each brush; only the latest controller receives the mirrored layer list
        /// changes.
        /// </summary>
        private MapLayerListController _GeoPlotterVisualProviderController;
        private WeakEventListener<NotifyCollectionChangedEventArgs> _MapLayerViewModelDisplayManager;

        public bool IsActive = true;

        public DepthModelViewModel(ProjectViewModel projectViewModel)
        {
            this.Model = projectViewModel.Model;
            this.ProjectViewModel = projectViewModel;
            _VisualProvider = new Plot3DController(this);
            _projectViewModelListener = new WeakEventListener<PropertyChangedEventArgs>(this.ProjectViewModelHandler);
            // An empty property name subscribes to every property change; the weak manager lets
            // this instance be collected while the project view model lives on.
            PropertyChangedEventManager.AddListener(projectViewModel, _projectViewModelListener, string.Empty);
        }

        public Plot3DController VisualProvider => _VisualProvider;


        public eVisualPlotterMouseMode VisualPlotterMouseMode => VisualProvider.VisualPlotterMouseMode;

        public IEnumerable<object> GetContextMenuItems(ContextMenu contextMenu)
        {
            // Items come from the waypoint layer's undo manager, copied into a list.
            return WaypointLayerViewModel.GetUndoManager().CreateMenuItems().ToList<object>();
        }

        public ActionHandler FitWindowEvent
        {
            get;
            set;
        }

        public Project Model { get; set; }


        public TrackballState TrackballTransformStateHolder
        {
            // Created on first access, so the getter never returns null.
            get { return _TrackballTransformStateHolder ?? (_TrackballTransformStateHolder = new TrackballState()); }
        }

        public double MinZ
        {
            get { return _MinZ; }
            set
            {
                _MinZ = value;
                this.OnPropertyChanged(nameof(MinZ));
            }
        }

        public double MaxZ
        {
            get { return _MaxZ; }
            set
            {
                _MaxZ = value;
                this.OnPropertyChanged(nameof(MaxZ));
            }
        }

        public ProjectViewModel ProjectViewModel
        {
            get;
            private set;
        }

        public WaypointLayer3D WaypointCollectionViewModel3D
        {
            get { return _WaypointCollectionViewModel3D; }
            private set
            {
                _WaypointCollectionViewModel3D = value;
                this.OnPropertyChanged(nameof(WaypointCollectionViewModel3D));
            }
        }

        void ProjectViewModelHandler(object sender, PropertyChangedEventArgs e)
        {
          
        }


        public override string Name
        {
            // Mirrors Model.Name; assignments are ignored.
            get { return this.Model.Name; }
            set { }
        }
        public ScaleTransform3D ZScaleTransform
        {
            // Created on first access; ApplyMesh copies _ZScale into it, so a ZScale set before
            // the first build still takes effect.
            get { return _ZScaleTransform ?? (_ZScaleTransform = new ScaleTransform3D() {}); }
        }

        public double ZScale
        {
            get => _ZScale;
            set
            {
                _ZScale = value;
                if (ZScaleTransform != null)
                {
                    // Writes straight into the shared transform, so the change shows without
                    // rebuilding the mesh; ZScale 3 stretches every height threefold around the
                    // centred depth midpoint.
                    ZScaleTransform.ScaleZ = this._ZScale;
                    this.OnPropertyChanged(nameof(ZScale));
                }
            }
        }

        public void AnimateZScaleToOne()
        {
            var duration = new Duration(TimeSpan.FromMilliseconds(450));
            // Runs from the current scale to 1 over 450 ms; FillBehavior.Stop drops the animated
            // value at the end, so the base value set below is what remains.
            var anim = new DoubleAnimation(ZScale, 1, duration)
            {
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase() {EasingMode = EasingMode.EaseInOut}
            };
            ZScaleTransform.BeginAnimation(ScaleTransform3D.ScaleZProperty, anim);
            // Sets the base value at once; the running animation overrides it, and when the
            // animation stops ScaleZ already holds 1 with no jump.
            ZScale = 1;
        }

        public RelayCommand ZScaleEqualsOneCommand
        {
            get
            {
                // A new command is built on each read, and its parameter is ignored.
                return new RelayCommand((x) =>
                {
                    AnimateZScaleToOne();
                });
            }
        }

        /// <summary>
        ///     Main 3D Model of the whole visual
        /// </summary>
        public ModelVisual3D _3DModel
        {
            get
            {
                if (_3D_Model == null)
                {
                    _3D_Model = new ModelVisual3D();
                }

                // Builds from the project's depth grid on the first read unless BuildModel already
                // ran; the empty visual is created first so a non-null visual is returned even
                // when the grid yields no mesh.
                if (!_3D_Model_assigned)
                {
                    this.BuildModel(Model.DepthGrid);
                }

                // Marks that a consumer has read the model, which is what enables RefreshModel.
                _3D_Model_populated = true;
                return _3D_Model;
            }
        }

        public void ClearModel()
        {
            // Removes surface and waypoint children but keeps the transform and the assigned flag,
            // so the getter will not rebuild; BuildModel or RefreshModel restores content.
            if (_3D_Model != null)
            {
                _3D_Model.Children.Clear();

            }
        }


        public string MouseLatitude
        {
            get { return _MouseLatitude; }
            set
            {
                _MouseLatitude = value;
                this.OnPropertyChanged(nameof(MouseLatitude));
            }
        }

        public string MouseLongitude
        {
            get { return _MouseLongitude; }
            set
            {
                _MouseLongitude = value;
                this.OnPropertyChanged(nameof(MouseLongitude));
            }
        }



        public string MouseDepth
        {
            get { return _MouseDepth; }
            set
            {
                _MouseDepth = value;
                this.OnPropertyChanged(nameof(MouseDepth));
            }
        }

        public MapItem MouseOverWaypoint => WaypointCollectionViewModel3D?.MouseOverWaypoint;

        public bool IsSurfaceHit(ModelVisual3D visual, Point3D point)
        {
            // The point argument does not affect the result; only identity with the current
            // surface visual counts.
            return visual == surfaceModel;
        }

        public void AddWaypointAtMouse()
        {
            // Uses the last surface hit; Y becomes latitude and X longitude through the current
            // extent.
            if (MouseOverPosition.HasValue)
            {
                WaypointCollectionViewModel3D.WaypointViewModelManager.ShowNewWaypointDialog(
                    ToLatitude(_MouseOverPosition.Value.Y),
                    ToLongitude(_MouseOverPosition.Value.X), 0);
            }
        }

        public void UpdateMouseOver(ModelVisual3D visual, Point3D point, bool isWaypointMouseOver)
        {
            // A null visual leaves all state unchanged.
            if (visual != null)
            {
                if (visual == this.surfaceModel)
                {
                    // Surface hits update position and status bar; the waypoint hover is cleared
                    // only when the caller reports no waypoint under the mouse.
                    this.MouseOverPosition = point;
                    if (!isWaypointMouseOver)
                    {
                        this.WaypointCollectionViewModel3D.UpdateMouseOverWaypoint(null);
                    }
                }
                else
                {
                    // Any other visual goes to the waypoint layer for hover matching, again only
                    // when no waypoint hover is reported.
                    if (!isWaypointMouseOver)
                        this.WaypointCollectionViewModel3D.UpdateMouseOverWaypoint(visual);
                }
            }
        }

        public bool LockWaypoints
        {
            // Forwards to the shared WaypointCollectionsViewModel.Instance, so the value is common
            // to every view using it.
            get => WaypointCollectionsViewModel.Instance.LockWaypoints;
            set => WaypointCollectionsViewModel.Instance.LockWaypoints = value;
        }

        public Point3D? MouseOverPosition
        {
            get => _MouseOverPosition;
            set
            {
                _MouseOverPosition = value;

                // Starts as null and 0, so a cleared position blanks the status bar position and
                // shows depth 0.
                Point? surface_mouse_over_position = null;
                double depth = 0;
                if (_MouseOverPosition != null)
                {
                    // Half-open test: the low edge counts and X + SizeX does not, so with X 0 and
                    // SizeX 100 values from 0 to just under 100 pass; Y is tested the same way.
                    if (_MouseOverPosition.Value.X >= this.Bounds.X && _MouseOverPosition.Value.X < this.Bounds.X + this.Bounds.SizeX)
                    {
                        if (_MouseOverPosition.Value.Y >= this.Bounds.Y && _MouseOverPosition.Value.Y < this.Bounds.Y + this.Bounds.SizeY)
                        {
                            surface_mouse_over_position = new Point(ToLongitude(_MouseOverPosition.Value.X),
                                ToLatitude(_MouseOverPosition.Value.Y));
                        }
                    }

                    // Depth is computed even outside the bounds; the absolute value times 100
                    // reverses the sign flip and divide by 100 applied to vertex heights, so Z
                    // -2.5 gives 250.
                    depth = Math.Abs(_MouseOverPosition.Value.Z) * 100;
                }

                MainViewModel.StatusBarViewModel.SetMousePosition((Point?)surface_mouse_over_position);
                MainViewModel.StatusBarViewModel.Depth = depth;
            }
        }
        
        public void RefreshModel()
        {
            // Skips rebuilding until the view has read _3DModel, so grid changes before display
            // cost nothing.
            if (_3D_Model_populated)
            {
                BuildModel(Model.DepthGrid);
            }
        }

        public void BuildModel(gridded_depth_data m)
        {
            // Set first so the _3DModel getter, read again through the notification below, does
            // not start a second build.
            _3D_Model_assigned = true;
            Point3DCollection points;
            Int32Collection triangles;
            // ShowExcludedAsLand is passed as ignoreLand; when no vertex is placed ApplyMesh is
            // skipped and the previous surface stays in place.
            if (BuildTriangleMesh(m, out points, out triangles, ProjectViewModel.ShowExcludedAsLand))
            {
                ApplyMesh(points, triangles);
            }
            // Raised even when no mesh was applied.
            this.OnPropertyChanged(nameof(_3DModel));
        }

        public static void ComputeDepthRange(gridded_depth_data depthGridded, out double min, out double max)
        {
            // A null grid, null extent or zero width or height gives a range of 0 to 0.
            if (depthGridded == null || depthGridded.Extent == null || depthGridded.Height == 0 || depthGridded.Width == 0)
            {
                min = 0;
                max = 0;
                return;
            }

            // These start values let the first usable cell set both ends; if no cell is usable
            // they stay double.MaxValue and double.MinValue.
            min = double.MaxValue;
            max = double.MinValue;

            for (int y = 0; y < depthGridded.Height; y++)
            {
                for (int x = 0; x < depthGridded.Width; x++)
                {
                    // Both sentinel values are excluded whatever the land setting, so the range
                    // covers only cells placed at converted heights.
                    if (depthGridded.depth_grid[x, y] != int.MaxValue && depthGridded.depth_grid[x,y] != 2147483646)
                    {
                        // Same height formula as BuildTriangleMesh: a converted value of 250 gives
                        // z = -2.5.
                        var z = DepthConverter.convert(depthGridded.depth_grid[x, y]) / 100d * (-1);
                        min = Math.Min(min, z);
                        max = Math.Max(max, z);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one vertex per usable grid cell and triangulates each cell with its right,
        /// diagonal and lower neighbours. Cells holding int.MaxValue are always skipped; cells
        /// holding 2147483646 are skipped unless ignoreLand is true. Returns false with null
        /// outputs when the grid or its extent is null, and false with empty collections when
        /// every cell is skipped, as an empty mesh has no bounds to place.
        /// </summary>
        public static bool BuildTriangleMesh(gridded_depth_data depthGridded, out Point3DCollection points, out Int32Collection triangleIndices, bool ignoreLand = false)
        {
            if (depthGridded?.Extent == null)
            {
                points = null;
                triangleIndices = null;
                return false;
            }

            List<Point3D> point3Ds = new List<Point3D>();

            var vertexIndex = 0;
            var width = depthGridded.Width;
            var height = depthGridded.Height;
            // Cell to vertex number lookup; entries of skipped cells stay 0 and are never read as
            // long as the tests in the second loop match those in the first.
            var indices = new int[width, height];
            // Row-major numbering: in a fully usable 3 by 2 grid, cell (x, y) gets vertex y * 3 +
            // x.
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (depthGridded.depth_grid[x, y] != int.MaxValue)
                    {
                        if (ignoreLand || depthGridded.depth_grid[x, y] != 2147483646)
                        {
                            double zLevel = DepthConverter.convert(depthGridded.depth_grid[x, y]) / 100d * (-1);
                            if(depthGridded.depth_grid[x,y] == 2147483646)
                            {
                                // Only reached with ignoreLand set; these cells get one flat level
                                // from min_populated_z instead of their converted value, so -300
                                // gives 3 and any value of 0 or more gives 0.
                                zLevel = Math.Min(0f, depthGridded.min_populated_z) / -100d;
                            }
                            point3Ds.Add(new Point3D(x, y, zLevel));
                            //execute this in both cases to make sure we are not skipping any values, indices need to be in order since we are using the array as a lookup
                            indices[x, y] = vertexIndex++;
                        }
                    }
                }
            }

            var triangles = new List<ValueTriplet>();
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Corners are gathered as self, right, below-right, below; missing corners are
                    // left out, so a cell whose own value is skipped can still emit one triangle
                    // from its three neighbours.
                    var i = new List<int>();
                    if (depthGridded.depth_grid[x, y] != int.MaxValue)
                    {
                        if (ignoreLand || depthGridded.depth_grid[x, y] != 2147483646)
                        {
                            i.Add(indices[x, y]);
                        }
                    }
                    // The bounds tests keep the last column and row from reading past the grid;
                    // those cells reach at most two corners and emit nothing.
                    if (x < width - 1 && depthGridded.depth_grid[x + 1, y] != int.MaxValue)
                    {
                        if (ignoreLand || depthGridded.depth_grid[x + 1, y] != 2147483646)
                        {
                            i.Add(indices[x + 1, y]);
                        }
                        
                    }

                    if (x < width - 1 && y < height -1 && depthGridded.depth_grid[x + 1, y + 1] != int.MaxValue)
                    {
                        if (ignoreLand || depthGridded.depth_grid[x + 1, y + 1] != 2147483646)
                        {
                            i.Add(indices[x + 1, y + 1]);
                        }
                    }
                    
                    if (y < height - 1 && depthGridded.depth_grid[x, y + 1] != int.MaxValue)
                    {
                        if (ignoreLand || depthGridded.depth_grid[x, y + 1] != 2147483646)
                        {
                            i.Add(indices[x, y + 1]);
                        }
                    }
                    
                    // Three corners make one triangle; four split the quad along the
                    // self-to-diagonal edge. In a fully usable 2 by 2 grid, cell (0,0) collects
                    // vertices 0, 1, 3, 2 and yields triangles 0-1-3 and 3-2-0.
                    if (i.Count > 2)
                    {
                        var triangle = new ValueTriplet();
                        triangle.SetFirst(i[0]);
                        triangle.SetSecond(i[1]);
                        triangle.SetThird(i[2]);
                        triangles.Add(triangle);
                        if (i.Count == 4)
                        {
                            var secondTriangle = new ValueTriplet();
                            secondTriangle.SetFirst(i[2]);
                            secondTriangle.SetSecond(i[3]);
                            secondTriangle.SetThird(i[0]);
                            triangles.Add(secondTriangle);
                        }
                    }
                }
            }


            // The collections are filled even when empty; the return value reports whether any
            // vertex was placed.
            FillDataCollections(triangles, point3Ds, out points, out triangleIndices);
            return point3Ds.Count > 0;

        }

        public GeographicExtent ModelExtent => _ModelExtent;


        public double ModelCenterX
        {
            get;
            private set;
        }

        public double ModelCenterY
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces the displayed surface with the given positions and indices, then derives
        /// extent, centre, depth range and transform from the new mesh bounds.
        /// </summary>
        public void ApplyMesh(Point3DCollection point3DCollection, Int32Collection int32Collection)
        {
            lock (modelLock)
            {
                var model = new Model3DGroup();
                // The mesh is assigned and given positions before texture setup, because
                // UpdateTextureBrush and the map brush both read SurfaceMesh and its bounds.
                this.SurfaceMesh = new MeshGeometry3D();
                SurfaceMesh.Positions = point3DCollection;
                TextureCoordinatesGatherer(point3DCollection);
                SurfaceMesh.TriangleIndices = int32Collection;
                var bounds = SurfaceMesh.Bounds;
                // Converts vertex bounds from grid cells to fractions of the grid, shifted by half
                // a resolution step over WidthM or HeightM; Width 100, bounds X 10 and SizeX 80
                // give X 0.1 plus that shift and Width 0.8.
                var boundsRect = new Rect
                {
                    X = bounds.X / this.Model.DepthGrid.Width + this.Model.DepthGrid.Resolution / 2d / this.Model.DepthGrid.WidthM,
                    Y = bounds.Y / this.Model.DepthGrid.Height + this.Model.DepthGrid.Resolution / 2d / this.Model.DepthGrid.HeightM,
                    Width = bounds.SizeX / this.Model.DepthGrid.Width,
                    Height = bounds.SizeY / this.Model.DepthGrid.Height
                };
                var minlon = this.Model.DepthGrid.Extent.MinLongitude + boundsRect.X * this.Model.DepthGrid.Extent.Width;
                var maxlon = minlon + boundsRect.Width * this.Model.DepthGrid.Extent.Width;
                // The y fraction is measured from the top row, so the minimum latitude lies 1 - (Y
                // + Height) of the extent height above MinLatitude; Y 0.1 and Height 0.8 give 0.1.
                var minlat = this.Model.DepthGrid.Extent.MinLatitude + (1 - ((boundsRect.Y + boundsRect.Height))) * this.Model.DepthGrid.Extent.Height;
                var maxlat = minlat + boundsRect.Height * this.Model.DepthGrid.Extent.Height;
                this._ModelExtent = new GeographicExtent(minlon, minlat, maxlon, maxlat);
                // Centre of the mesh bounds in grid units; bounds X 10 and SizeX 80 give 50.
                ModelCenterX = this.Bounds.X + (this.Bounds.SizeX) / 2;
                ModelCenterY = this.Bounds.Y + (this.Bounds.SizeY) / 2;
                // Back faces get a plain gray material, so the surface stays visible when seen
                // from below.
                model.Children.Add(new GeometryModel3D(SurfaceMesh, TextureMaterialGroup)
                {
                    BackMaterial = new DiffuseMaterial(Brushes.Gray)
                });
                
                this.surfaceModel = new ModelVisual3D()
                {
                    Content = model
                };
                var transformGroup = new Transform3DGroup();
                // Scales columns and rows by Resolution around the centre and flips Y, so higher
                // row numbers go downward; the translate below then moves that centre to the
                // origin.
                transformGroup.Children.Add(new ScaleTransform3D(this.Model.DepthGrid.Resolution, -1 * this.Model.DepthGrid.Resolution, 1, ModelCenterX, ModelCenterY, 0));
                ComputeDepthRange(this.Model.DepthGrid, out var min, out var max);
                MinZ = min;
                MaxZ = max;
                // The z offset moves the middle of the depth range to zero: MinZ -10 and MaxZ -2
                // give +6.
                transformGroup.Children.Add(new TranslateTransform3D(-ModelCenterX,-ModelCenterY, (MaxZ + MinZ) / -2d));
                // Z scaling comes last, so it stretches heights around the centred middle rather
                // than around z = 0 of the raw mesh.
                this.ZScaleTransform.ScaleZ = this._ZScale;
                transformGroup.Children.Add(ZScaleTransform);
                // The visual is kept and emptied rather than replaced, so bindings holding the
                // _3DModel instance keep showing the rebuilt content.
                if (_3D_Model == null)
                {
                    _3D_Model = new ModelVisual3D();
                }
                else
                {
                    _3D_Model.Children.Clear();
                }
                _3D_Model.Transform = transformGroup;
                _3D_Model.Children.Add(this.surfaceModel);
                if (this.WaypointCollectionViewModel3D == null)
                {
                    this.WaypointCollectionViewModel3D = new WaypointLayer3D(this);
                }
                // Waypoints are refreshed once the new extent and bounds are in place, and are
                // added after the surface.
                this.WaypointCollectionViewModel3D.RefreshWaypoints();
                _3D_Model.Children.Add(this.WaypointCollectionViewModel3D.ModelVisualWaypoints);
            }

        }

        /// <summary>
        /// A zero-sized Rect3D before any mesh exists, whose zero sizes make the conversions below
        /// return 0.
        /// </summary>
        public Rect3D Bounds => (SurfaceMesh != null) ? this.SurfaceMesh.Bounds : new Rect3D();

        public double ToLatitude(double y)
        {
            // Linear map from mesh y to latitude with y inverted: with Bounds.Y 0, SizeY 100,
            // MinLatitude 50 and extent Height 1, y 25 gives 50.75; no extent or zero height gives
            // 0.
            if (this._ModelExtent != null)
            {
                if (this.Bounds.SizeY != 0)
                {
                    return this._ModelExtent.MinLatitude + ((this.Bounds.SizeY - (y - this.Bounds.Y)) /
                           (this.Bounds.SizeY) * this._ModelExtent.Height);
                }
            }

            return 0;
        }

        public double ToLongitude(double x)
        {
            // Linear map from mesh x to longitude without inversion: Bounds.X gives MinLongitude
            // and Bounds.X + SizeX gives MinLongitude plus the extent width.
            if (this._ModelExtent != null)
            {
                if (this.Bounds.SizeX != 0)
                {
                    return this._ModelExtent.MinLongitude + ((x - this.Bounds.X) /
                       (this.Bounds.SizeX) * this._ModelExtent.Width);
                }
            }

            return 0;
        }

        public double ToScreenY(double lat)
        {
            if (this._ModelExtent != null)
            {
                if (this.Bounds.SizeY != 0)
                {
                    // Inverse of ToLatitude, clamped to one unit inside the far edge: in the
                    // example above latitude 50.75 gives 25, while MinLatitude would give 100 and
                    // is clamped to 99; only the upper end is clamped.
                    return Math.Min(this.Bounds.Y + this.Bounds.SizeY - 1,
                        (this.Bounds.Y + this.Bounds.SizeY - ((lat - this._ModelExtent.MinLatitude) /
                                                  this._ModelExtent.Height * this.Bounds.SizeY)));
                }
            }

            return 0;
        }

        public double ToScreenX(double lon)
        {
            if (this._ModelExtent != null)
            {
                if (this.Bounds.SizeX != 0)
                {
                    // Inverse of ToLongitude with the same clamp to Bounds.X + SizeX - 1.
                    return Math.Min(this.Bounds.X + this.Bounds.SizeX - 1,
                            (this.Bounds.X + ((lon - this._ModelExtent.MinLongitude) /
                                              this._ModelExtent.Width * this.Bounds.SizeX)));
                }
            }

            return 0;
        }

        public MeshGeometry3D SurfaceMesh
        {
            get { return _SurfaceMesh; }
            private set { _SurfaceMesh = value; }
        }


        static void FillDataCollections(List<ValueTriplet> triangles, IList<Point3D> positions, out Point3DCollection points, out Int32Collection indices)
        {
            // Copies positions into a WPF collection and flattens each triplet into three
            // consecutive indices, so two triangles yield six entries.
            points = new Point3DCollection(positions.Count);
            foreach (var point in positions)
            {
                points.Add(point);
            }
            var indicesArray = new int[triangles.Count * 3];
            for (int i = 0; i < triangles.Count; i++)
            {

                indicesArray[i * 3] = triangles[i].GetFirst();
                indicesArray[i * 3 + 1] = triangles[i].GetSecond();
                indicesArray[i * 3 + 2] = triangles[i].GetThird();
            }
            indices = new Int32Collection(indicesArray);
        }

        void TextureCoordinatesGatherer(Point3DCollection positions)
        {
            // Each vertex's grid x and y serve directly as its texture coordinate, in position
            // order, so the brush is laid over the mesh the same way the vertices spread over the
            // grid.
            _TextureCoordinates = new PointCollection(positions.Count);
            foreach (var pos in positions)
            {
                _TextureCoordinates.Add(new System.Windows.Point(pos.X, pos.Y));
            }
            // The brush rebuild also attaches these coordinates to SurfaceMesh.
            UpdateTextureBrush();
        }

        private void UpdateTextureBrush()
        {
            DiffuseMaterial materialTiled = null;
            // Each call reads MapBrush, which builds a new canvas, providers and layer copies.
            materialTiled = new DiffuseMaterial(MapBrush);

            if (TextureMaterialGroup == null)
            {
                TextureMaterialGroup = new MaterialGroup();
            }
            // Keeps one group object and replaces its single child.
            TextureMaterialGroup.Children.Clear();
            TextureMaterialGroup.Children.Add(materialTiled);
            
            SurfaceMesh.TextureCoordinates = _TextureCoordinates;
            
        }

        public bool ShowBackgroundMap
        {
            get => _showBackgroundMap;
            set
            {
                _showBackgroundMap = value;

                // Before the first brush exists there is no provider; the stored value is applied
                // when one is created.
                if(_VisualProviderControllerMap != null)
                {
                    _VisualProviderControllerMap.ShowBackgroundMap = value;
                }

                
                this.OnPropertyChanged(nameof(ShowBackgroundMap));
            }
        }

        void MapLayerViewModelDisplayManager_OnMapLayerListItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Ignored until a brush has created the mirrored controller.
            if (_GeoPlotterVisualProviderController == null)
                return;

            // Removed items are matched by their MapLayerViewModel, not by reference, since the
            // mirrored list holds its own wrapper objects.
            if (e.OldItems != null)
            {
                IEnumerable<LayerItemViewModel> items = e.OldItems.Cast<LayerItemViewModel>();
                foreach (var mapLayerListItemVM in items)
                {
                    LayerItemViewModel item = this._GeoPlotterVisualProviderController.MapLayerListItems.FirstOrDefault((x => x.MapLayerViewModel == mapLayerListItemVM.MapLayerViewModel));
                    if (item != null)
                    {
                        this._GeoPlotterVisualProviderController.MapLayerListItems.Remove(item);
                    }
                }

            }

            if (e.NewItems != null)
            {
                // New items are wrapped for this controller and inserted from NewStartingIndex
                // onward, keeping the source order; a Move carries both old and new items and is
                // handled as removal then insertion, while a Reset carries neither and changes
                // nothing here.
                var startingPosition = e.NewStartingIndex;
                IEnumerable<LayerItemViewModel> items = e.NewItems.Cast<LayerItemViewModel>();
                foreach (var mapLayerListItemVM in items)
                {
                    LayerItemViewModel item = new LayerItemViewModel(_GeoPlotterVisualProviderController, mapLayerListItemVM.MapLayerViewModel);
                    this._GeoPlotterVisualProviderController.MapLayerListItems.Insert(startingPosition++, item);
                }
            }
        }

        Brush Get3DBrushFromCurrentDepths()
        {
            if (_MapLayerViewModelDisplayManager != null)
            {
                // Drops the subscription made by the previous call before new controllers are
                // built, so repeated calls leave at most one listener.
                CollectionChangedEventManager.RemoveListener(ProjectViewModel.ContourMapViewModel.MapLayerViewModelDisplayManager.MapLayerListItems, _MapLayerViewModelDisplayManager);
            }
            double targetDPM = 2000;
            var  canvas = new BrushHostFrame
            {
                Background = Brushes.Transparent
            };
            // Geometric mean of WidthM and HeightM, used to size the canvas; below 1 no brush is
            // made, and the listener removed above is not re-added.
            var dimension = Math.Sqrt(Model.DepthGrid.WidthM * Model.DepthGrid.HeightM);
            if (dimension < 1) return null;

            // Scale is 2000 over that mean, clamped to 0.5..15: WidthM 400 and HeightM 100 give
            // mean 200, scale 10 and a 4000 by 1000 canvas; a mean of 10000 gives 0.2, raised to
            // 0.5.
            var scale = Math.Max(0.5, Math.Min(targetDPM / dimension, 15.0));
            canvas.Width = Model.DepthGrid.WidthM * scale;
            canvas.Height = Model.DepthGrid.HeightM * scale;
            canvas.SnapsToDevicePixels = true;
            canvas.UseLayoutRounding = true;

            var transformerProvider = new AssetCollectionSet();
            
            // The canvas sits in no window, so it is measured and arranged here to get a size
            // before the VisualBrush renders it.
            canvas.Measure(new Size(double.PositiveInfinity,double.PositiveInfinity));
            var size = canvas.DesiredSize;
            canvas.Arrange(new Rect(new Point(),size));
            _VisualProviderControllerMap = new GeoPlotterVisualProvider(transformerProvider, false, 2, false, null, false, false);
            _GeoPlotterVisualProviderController = new MapLayerListController(_VisualProviderControllerMap, transformerProvider, null, null, null);

            _VisualProviderControllerMap.DesiredExtent = this.Model.DepthGrid.Extent;

            // The new controller copies the contour map view's layers in their current order; the
            // listener added below keeps it in step afterwards.
            _GeoPlotterVisualProviderController.ProjectMapLayerManagerViewModel = ProjectViewModel.ContourMapViewModel.ProjectMapLayerManagerViewModel;
            foreach (LayerItemViewModel mapLayerListItemVm in ProjectViewModel.ContourMapViewModel.MapLayerViewModelDisplayManager.MapLayerListItems)
            {
                _GeoPlotterVisualProviderController.AddLayer(mapLayerListItemVm.MapLayerViewModel);
            }

            _MapLayerViewModelDisplayManager = new WeakEventListener<NotifyCollectionChangedEventArgs>(MapLayerViewModelDisplayManager_OnMapLayerListItemsChanged);

            CollectionChangedEventManager.AddListener(ProjectViewModel.ContourMapViewModel.MapLayerViewModelDisplayManager.MapLayerListItems, _MapLayerViewModelDisplayManager);

            // Only a false value needs applying to the fresh provider.
            if (!ShowBackgroundMap)
            {
                _VisualProviderControllerMap.ShowBackgroundMap = false;
            }
            canvas.MyCanvas.DataContext = _VisualProviderControllerMap;
            var bounds = SurfaceMesh.Bounds;
            // Same viewbox fractions as in ApplyMesh, so the brush shows the part of the map
            // canvas that the mesh bounds cover.
            Rect boundsRect = new Rect
            {
                X = bounds.X / this.Model.DepthGrid.Width + this.Model.DepthGrid.Resolution / 2d / this.Model.DepthGrid.WidthM,
                Y = bounds.Y / this.Model.DepthGrid.Height + this.Model.DepthGrid.Resolution / 2d / this.Model.DepthGrid.HeightM,
                Width = bounds.SizeX / this.Model.DepthGrid.Width,
                Height = bounds.SizeY / this.Model.DepthGrid.Height
            };
            var dgBrush = new VisualBrush(canvas)
            {
                TileMode = TileMode.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                Viewbox = boundsRect
            };
            
            // The brush is rendered once and the cached image is reused while its on-screen scale
            // stays between half and double the cached size.
            RenderOptions.SetCachingHint(dgBrush, CachingHint.Cache);
            RenderOptions.SetCacheInvalidationThresholdMinimum(dgBrush, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMaximum(dgBrush, 2.0);
            return dgBrush;
        }


        /// <summary>
        /// Computed on every read, so each access rebuilds the canvas and map controllers;
        /// ApplyMesh reaches it through UpdateTextureBrush.
        /// </summary>
        public Brush MapBrush => Get3DBrushFromCurrentDepths();
    }
}

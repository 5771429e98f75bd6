/*
 * Builds the view model behind one map view: the constructor wraps a UserMap and sets up a plotter
 * visual provider over two asset collection sets, one for areas (which receives the
 * background-image source) and one for lines (shared with the waypoint layer and the path editor).
 * A change in the provider's selection is mapped back to the group item that owns the selected
 * asset and sent to SetEditingTarget. SetEditingTarget creates, refreshes or disposes the
 * PathEditor and switches drawing on or off. Mouse events from the provider reach that editor only
 * in Draw mode. The class also simplifies depth paths and supplies context menu items.
 */
namespace Views {
    using LorroZo.Models;
    using LorroZo.Core.Geo.Geometry;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Several members depend on state set up in the constructor: VisualProvider, the two layer
    /// sets and the waypoint manager are assigned there and only read elsewhere, except
    /// VisualProvider, which has a public setter.
    /// </summary>
    public sealed class MapViewModel : ViewModelBase, IDisplayable, IExportable {
        private WaypointLayerViewModel waypointManager;
        private ImageAggregatorService imageAggregator;
        private ObservableCollection<MapGroup> mapGroups;
        private MapGroup selectedGroup;
        /// <summary>
        /// These three listeners are registered with the mouse down, move and up managers
        /// respectively, so the field names do not match the events. The readonly fields keep each
        /// listener object referenced by this view model.
        /// </summary>
        private readonly WeakEventListener<PlotterMouseEventArgs> drawCompleteHandler;
        private readonly WeakEventListener<PlotterMouseEventArgs> drawPointHandler;
        private readonly WeakEventListener<PlotterMouseEventArgs> drawDragHandler;
        private UndoRedoManager undoManager;
        private PathEditor editingPath;
        private ItemModel editingComponent;
        private ItemModel editingTarget;
        private UserMap model;
        private AssetCollectionSet areaLayer;
        private AssetCollectionSet lineLayer;
        private IVisualProvider visualProvider;

        /// <summary>
        /// The order matters: the visual provider must exist before the waypoint manager (which
        /// needs its SelectionManager) and before the pin-dropped handler (which needs the waypoint
        /// manager). The selection handler is subscribed before the groups are built, and a group
        /// is selected only as the last step.
        /// </summary>
        public MapViewModel(UserMap map) {
            Model = map;
            visual_layer_visual_area_assets = new AssetCollectionSet();
            var areaAssets = visual_layer_visual_area_assets;
            var imagePriority = 10;
            // Reading ImageAggregator here creates the aggregator from WorkspaceManager.Instance,
            // so the workspace's background image assets must be available when the view model is
            // built.
            var imageSource = new ExtentSource2(ImageAggregator.Assets, null, false) {
                ExtentProvider = false
            };
            areaAssets.Add(imagePriority, imageSource);
            visual_layer_visual_line_assets = new AssetCollectionSet();
            var layers = new List<AssetCollectionSet>() {
                visual_layer_visual_line_assets,
                visual_layer_visual_area_assets
            };
            var layerSource = new LayerCollection(layers);
            VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(layerSource, true, 2, false, null) {
                ShowCrop = true,
                ShowDraw = true,
                ShowDropPin = true
            };
            // The same two sets passed inside the LayerCollection are also added as visual layers,
            // area at 105 and line at 110.
            VisualProvider.AddVisualLayer(105, visual_layer_visual_area_assets);
            VisualProvider.AddVisualLayer(110, visual_layer_visual_line_assets);
            waypointManager = new WaypointLayerViewModel(visual_layer_visual_line_assets, 300, VisualProvider.SelectionManager, false, null);
            VisualProvider.SelectionManager.MultiSelectionManager.WaypointViewModelManager = waypointManager;
            VisualProvider.ContextMenuGenerator = new hu(this, VisualProvider.SelectionManager);
            VisualProvider.SelectionManager.PropertyChanged += ((sender, args) => {
                // Only one selection property is handled. Any other property change on the
                // selection manager is ignored.
                if (args.PropertyName == ResourceStrings.Lookup(-904158454)) {
                    if (VisualProvider.SelectionManager.SelectedAsset != null) {
                        // The first group whose GetGroupItem finds the selected asset wins. If no
                        // group owns it, the editing target stays unchanged.
                        foreach (var group in MapGroups) {
                            var component = group.GetGroupItem(VisualProvider.SelectionManager.SelectedAsset);
                            if (component != null) {
                                SetEditingTarget(component, group);
                                // SetEditingTarget already makes a non-null group the selected
                                // group. This assignment repeats it, so the change notification
                                // and SetVisible run a second time.
                                SelectedGroup = group;
                                break;
                            }
                        }
                    } else {
                        // Clearing the selection disposes the path editor and turns drawing off
                        // through the null branch of SetEditingTarget.
                        SetEditingTarget(null, null);
                    }
                }
            });
            VisualProvider.GeoPlotterVisualPinDropped += new PinDroppedHandler(WaypointViewModelManager.OnNewWaypointRequested);
            foreach (var mapGroup in map.Groups) {
                // MapGroup.Create receives this view model. The groups are added in the same order
                // as map.Groups, so the first model group becomes the initial selection below.
                MapGroups.Add(MapGroup.Create(mapGroup, this));
            }
            drawCompleteHandler = new WeakEventListener<PlotterMouseEventArgs>(
                (sender, args) => {
                    // A mouse down is forwarded only while the plotter is in Draw mode and an
                    // editor exists. Other modes leave the event to the provider.
                    if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw && EditingPath != null) {
                        EditingPath.DrawMouseDown();
                    }
                });
            drawPointHandler = new WeakEventListener<PlotterMouseEventArgs>(OnDrawPoint);
            drawDragHandler = new WeakEventListener<PlotterMouseEventArgs>(OnDrawDrag);
            MouseDownEventManager.AddListener(VisualProvider, drawCompleteHandler);
            MouseMoveEventManager.AddListener(VisualProvider, drawPointHandler);
            MouseUpEventManager.AddListener(VisualProvider, drawDragHandler);
            // Drawing starts disabled. Only SetEditingTarget with a target in an editable group
            // (or with no group given) turns it on.
            VisualProvider.DrawEnabled = false;
            if (MapGroups.Count > 0) {
                SelectedGroup = MapGroups[0];
            }
        }

        public UserMap Model {
            get {
                return model;
            }
            private set {
                model = value;
            }
        }

        public WaypointLayerViewModel WaypointViewModelManager {
            get {
                return waypointManager;
            }
        }

        /// <summary>
        /// Created on first read and then reused. The constructor makes that first read.
        /// </summary>
        public ImageAggregatorService ImageAggregator {
            get {
                if (imageAggregator == null) {
                    imageAggregator = new ImageAggregatorService(WorkspaceManager.Instance.WorkspaceAssets[typeof(BackgroundImage)]);
                }
                return imageAggregator;
            }
        }

        public AssetCollectionSet visual_layer_visual_area_assets {
            get {
                return areaLayer;
            }
            private set {
                areaLayer = value;
            }
        }

        public AssetCollectionSet visual_layer_visual_line_assets {
            get {
                return lineLayer;
            }
            private set {
                lineLayer = value;
            }
        }

        public IVisualProvider VisualProvider {
            get {
                return visualProvider;
            }
            set {
                visualProvider = value;
            }
        }

        /// <summary>
        /// Created on first read. The constructor fills it, and nothing shown here removes groups.
        /// </summary>
        public ObservableCollection<MapGroup> MapGroups {
            get {
                if (mapGroups == null) {
                    mapGroups = new ObservableCollection<MapGroup>();
                }
                return mapGroups;
            }
        }

        public MapGroup SelectedGroup {
            get {
                return selectedGroup;
            }
            set {
                // Raises the change before calling SetVisible on the new group. Null is allowed and
                // skips SetVisible.
                selectedGroup = value;
                // There is no equality check, so assigning the group that is already selected
                // still raises the notification and calls SetVisible again.
                OnPropertyChanged(ResourceStrings.Lookup(-904249657));
                if (SelectedGroup != null) {
                    SelectedGroup.SetVisible(true);
                }
            }
        }

        /// <summary>
        /// Returns the tree items of the first group that owns the asset. If no group owns it, or
        /// there are no groups, it returns null.
        /// </summary>
        public IList<object> FindItemsForAsset(SelectableItem asset) {
            foreach (var group in MapGroups) {
                if (group.GetGroupItem(asset) != null) {
                    return group.GetTreeItems();
                }
            }
            return null;
        }

        /// <summary>
        /// Created lazily with a null argument on first use. Both the context menu and any other
        /// caller share this one manager.
        /// </summary>
        public UndoRedoManager UndoManager {
            get {
                if (undoManager == null) {
                    undoManager = new UndoRedoManager(null);
                }
                return undoManager;
            }
        }

        internal void SimplifyPath(GpsDepthPath path, double level) {
            // The point list is passed as a new list, so PointSimplifier.Simplify never receives the
            // original path's list. Depth, path type and level carry over, and the path then takes
            // the reduced points and the level.
            var simplified = new GpsDepthPath(PointSimplifier.Simplify(new List<CoordinateRecord>(path.Path), level), path.Depth_cm, 0L) {
                PathType = path.PathType,
                SimplifiedLevel = level
            };
            // Only the reduced points and the level are written back. The temporary path is
            // discarded, and the caller's path object keeps its identity and its other properties.
            path.SetPath(simplified.Path);
            path.SimplifiedLevel = simplified.SimplifiedLevel;
        }

        /// <summary>
        /// Each element of paths is cast to GpsDepthPath in the foreach, so every element must be
        /// that type or the cast throws. Paths already simplified at or above the requested level
        /// are skipped: with level 3, a path at level 2 is simplified and one at level 3 is not.
        /// </summary>
        internal void SimplifyPaths(IEnumerable<TrackBase> paths, double level) {
            ((MainWindow2)Application.Current.MainWindow).BeginBusy();
            var toSimplify = new List<GpsDepthPath>();
            foreach (GpsDepthPath path in paths) {
                if (path.SimplifiedLevel < level) {
                    toSimplify.Add(path);
                }
            }
            // The progress window is shown modeless, centred on the main window, and it stays
            // indeterminate. It is closed once every selected path has been processed.
            var progressWindow = new ProgressWindow();
            var progress = new ProgressReport() {
                OverallPercent = 0,
                ShowSubTasks = false,
                IsIndeterminate = true
            };
            progressWindow.DataContext = progress;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.Owner = Application.Current.MainWindow;
            progress.OverallPercent = 0;
            progressWindow.Show();
            var simplifiedPaths = new List<GpsDepthPath>();
            for (var i = 0; i < toSimplify.Count; i++) {
                // The format receives the 1-based index, the total, and a second looked-up string
                // only when there is more than one path; with exactly one path, an empty string is
                // passed instead.
                progress.TaskName = String.Format(ResourceStrings.Lookup(-904249813), i + 1, toSimplify.Count, toSimplify.Count == 1 ? String.Empty : ResourceStrings.Lookup(-904178112));
                // The percent is computed before path i is processed. With 4 paths it reports 0,
                // 25, 50 and 75, and it never reaches 100 inside the loop.
                var percent = (double)i / (double)toSimplify.Count * 100;
                progress.OverallPercent = percent;
                // The loop runs on the UI thread, because it shows windows and reads
                // Application.Current.MainWindow. Pumping lets the window render the new task name
                // and percent before the next simplification blocks the thread.
                PumpDispatcher();
                // These are the same steps as in SimplifyPath: simplify a copy of the points, then
                // write the points and level back onto the original path object.
                GpsDepthPath simplified = new GpsDepthPath(PointSimplifier.Simplify(new List<CoordinateRecord>(toSimplify[i].Path), level), toSimplify[i].Depth_cm, 0L);
                simplified.PathType = toSimplify[i].PathType;
                simplified.SimplifiedLevel = level;
                simplifiedPaths.Add(simplified);
                toSimplify[i].SetPath(simplified.Path);
                toSimplify[i].SimplifiedLevel = simplified.SimplifiedLevel;
            }
            progressWindow.Close();
            // A single notification is raised after all paths are done, not one per path.
            OnPropertyChanged(ResourceStrings.Lookup(-904249844));
            ((MainWindow2)Application.Current.MainWindow).EndBusy();
        }

        /// <summary>
        /// This queues a callback at Background priority and runs a nested dispatcher loop with
        /// PushFrame. Work queued at higher priority, such as input and rendering, runs first. The
        /// callback then ends the nested loop, and the method returns.
        /// </summary>
        public static void PumpDispatcher() {
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(ContinueDispatcherFrame), frame);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false makes PushFrame return. The null return only satisfies the
        /// DispatcherOperationCallback signature.
        /// </summary>
        public static object ContinueDispatcherFrame(object frame) {
            ((System.Windows.Threading.DispatcherFrame)frame).Continue = false;
            return null;
        }

        public override string Name {
            get {
                return Model.Name;
            }
            set {
                // Renaming goes through RenameMapCommand. The setter invokes the delegate
                // RenameMapCommand returns and never writes Model.Name directly.
                var rename = new RenameMapCommand(Model, value);
                // The getter reads Model.Name, so a read after this set returns whatever the
                // command wrote to the model.
                rename.getExecute()();
            }
        }

        public GeographicExtent Extent {
            get {
                return Model.Extent;
            }
        }

        public override string ImageSource {
            get {
                return ResourceStrings.Lookup(-904249840);
            }
        }

        /// <summary>
        /// Three model property names are re-raised under the same names on this view model. Any
        /// other name is dropped.
        /// </summary>
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            if (args.PropertyName == ResourceStrings.Lookup(-904179674)) {
                OnPropertyChanged(ResourceStrings.Lookup(-904179674));
            } else if (args.PropertyName == ResourceStrings.Lookup(-904170717)) {
                OnPropertyChanged(ResourceStrings.Lookup(-904170717));
            } else if (args.PropertyName == ResourceStrings.Lookup(-904249771)) {
                OnPropertyChanged(ResourceStrings.Lookup(-904249771));
            }
        }

        /// <summary>
        /// Items are built on every call in a fixed order: export, delete, a background-image
        /// submenu, a separator, the provider's items, a separator, then the undo items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems(ContextMenu menu) {
            var items = new List<object>();
            items.Add(new MenuItem() {
                Header = ResourceStrings.Lookup(-904145146),
                Command = new RelayCommand(
                    map => {
                        ExportService.hul(Model, null);
                    }),
                Icon = new Image() {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(-904145045))),
                    Height = 16,
                    Width = 16
                }
            });
            items.Add(new MenuItem() {
                Header = ResourceStrings.Lookup(-904163868),
                Command = new RelayCommand(
                    parameter => {
                        var context = WorkspaceManager.Instance;
                        var targets = new List<IDeletable>() {
                            Model
                        };
                        // The delete call receives a one-element list that holds only this map's
                        // model.
                        context.gen(targets, true);
                    }),
                Icon = new Image() {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(-904144959))),
                    Height = 16,
                    Width = 16
                }
            });
            var importItem = new MenuItem() {
                Header = ResourceStrings.Lookup(-904249411),
                Icon = new Image() {
                    Source = new BitmapImage(new Uri(ResourceStrings.Lookup(-904249447))),
                    Height = 20,
                    Width = 20,
                    Margin = new Thickness(-3)
                }
            };
            // The submenu is rebuilt from the workspace's current background images each time the
            // menu is requested. Each entry's command captures that entry's own image, so each one
            // zooms to its own extent.
            foreach (var asset in WorkspaceManager.Instance.WorkspaceAssets[typeof(BackgroundImage)]) {
                var image = (BackgroundImage)asset;
                importItem.Items.Add(new MenuItem() {
                    Header = image.Name,
                    Command = new RelayCommand(
                        parameter => {
                            ZoomToExtent(image.Extent);
                        })
                });
            }
            items.Add(importItem);
            items.Add(new Separator());
            foreach (var providerItem in VisualProvider.ProvideMenuItems()) {
                items.Add(providerItem);
            }
            items.Add(new Separator());
            foreach (var undoItem in UndoManager.CreateMenuItems()) {
                items.Add(undoItem);
            }
            return items;
        }

        private void ZoomToExtent(GeographicExtent extent) {
            // Nothing happens when either the extent or the provider is null. Otherwise, setting
            // DesiredExtent hands the zoom to the provider.
            if (extent != null && VisualProvider != null) {
                VisualProvider.DesiredExtent = extent;
            }
        }

        public void OnComponentsRemoved(IEnumerable<ItemModel> components) {
            foreach (var component in components) {
                // Editing is cleared only if the component being edited is among the removed ones.
                // Removing other components leaves the editor in place.
                if (component == EditingComponent) {
                    SetEditingTarget(null, null);
                }
            }
        }

        public PathEditor EditingPath {
            get {
                return editingPath;
            }
            // The setter does not dispose the previous editor. SetEditingTarget disposes it before
            // clearing the property.
            set {
                editingPath = value;
                OnPropertyChanged(ResourceStrings.Lookup(-904233396));
            }
        }

        public ItemModel EditingComponent {
            get {
                return editingComponent;
            }
            // Every assignment raises two notifications, even when the value is unchanged.
            set {
                editingComponent = value;
                OnPropertyChanged(ResourceStrings.Lookup(-904249560));
                OnPropertyChanged(ResourceStrings.Lookup(-904233029));
            }
        }

        public bool PathSelected {
            get {
                return EditingComponent != null;
            }
        }

        /// <summary>
        /// The editor is torn down when component is null, or when a non-null group is not
        /// editable. A null group with a non-null component counts as editable. For example, item X
        /// in a read-only group turns drawing off and removes the editor, yet X still becomes that
        /// group's SelectedItem in the steps below.
        /// </summary>
        public void SetEditingTarget(ItemModel component, MapGroup group) {
            // The field is assigned in both branches. In the teardown branch it may hold a
            // component that is not being edited.
            editingTarget = component;
            if (component == null || group != null && !group.IsEditable) {
                if (EditingPath != null) {
                    EditingPath.Dispose();
                }
                EditingPath = null;
                EditingComponent = null;
                VisualProvider.DrawEnabled = false;
            } else {
                // For a non-null component this is just a reference change. The second
                // notification then fires a second time on top of the one the setter already
                // raised.
                if (EditingComponent == null || EditingComponent != component) {
                    EditingComponent = component;
                    OnPropertyChanged(ResourceStrings.Lookup(-904233029));
                }
                // An existing path editor is retargeted with Refresh instead of being rebuilt.
                if (EditingPath == null) {
                    EditingPath = new PathEditor(editingTarget.editing_path, editingTarget, visual_layer_visual_line_assets, VisualProvider, VisualProvider.SelectionManager);
                } else {
                    EditingPath.Refresh(editingTarget.editing_path, editingTarget);
                }
                VisualProvider.DrawEnabled = true;
            }
            // The old group's selection is cleared before switching, so only one group shows a
            // selected item. When group is null the current group is kept, and its SelectedItem
            // becomes component, which may be null.
            if (SelectedGroup != null) {
                SelectedGroup.SelectedItem = null;
            }
            if (group != null) {
                SelectedGroup = group;
            }
            if (SelectedGroup != null) {
                SelectedGroup.SelectedItem = component;
            }
        }

        private void OnDrawDrag(object sender, PlotterMouseEventArgs args) {
            // Drag points only reach the path in Draw mode, and only when args.LeftButton is true.
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw && args.LeftButton && EditingPath != null) {
                // The plotter coordinates from the event are passed to the editor as the clicked
                // point.
                EditingPath.MouseHandlerDrawClick(args.CustomXAxis, args.CustomYAxis);
            }
        }

        /// <summary>
        /// This runs on every mouse move in Draw mode, whether or not a button is pressed, and
        /// forwards the point to the editor's drag handler.
        /// </summary>
        private void OnDrawPoint(object sender, PlotterMouseEventArgs args) {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw && EditingPath != null) {
                EditingPath.MouseHandlerDrag(args.CustomXAxis, args.CustomYAxis);
            }
        }
    }
}

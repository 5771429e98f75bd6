/*
 * Wires one user map into a plotter. The constructor builds two asset sets (lines and
 * background-image areas), registers them with a GeoPlotterVisualProvider, hooks selection and
 * pin-drop events, and attaches mouse listeners. A selection change finds the owning group and
 * goes through SetEditingComponent, which creates, refreshes or disposes the PathEditor and
 * switches drawing on or off. The mouse handlers forward to that editor only in Draw mode and only
 * while an editor exists. The class also simplifies depth lines on the UI thread, pumping the
 * dispatcher so a progress window can repaint, and builds the map's context menu.
 */
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using Views;

namespace App.Commands
{
    /// <summary>
    /// Holds one user map: its groups, two layer stacks drawn by one GeoPlotterVisualProvider, and
    /// the path editor for the item being edited. Editing an item turns drawing on, and ending the
    /// edit turns it off.
    /// </summary>
    public sealed class MapViewModel : ViewModelBase3, IMenuProvider, IDisplayable, IVisualProviderHost
    {
        
        /// <summary>
        /// Set once by the constructor through the private Model setter.
        /// </summary>
        LorroZo.Models.UserMap _Model;
        /// <summary>
        /// Draws waypoints into the line asset set and is handed to the selection manager, so both
        /// share one instance.
        /// </summary>
        WaypointLayerViewModel _WaypointViewModelManager;

        ObservableCollection<MapGroup> _MapGroups;
        MapGroup _SelectedGroup;

        /// <summary>
        /// Created on first use by the ImageAggregator getter, which the constructor calls while
        /// building the overlay.
        /// </summary>
        ImageAggregatorService _ImageAggregator;

        /// <summary>
        /// Exists only while an editable item is being edited; SetEditingComponent disposes it and
        /// sets it to null when editing ends.
        /// </summary>
        PathEditor _EditingPath;
        /// <summary>
        /// Backing field of EditingComponent; null means nothing is being edited, which
        /// PathSelected reports.
        /// </summary>
        ItemModel _editingcomponent;
        AssetCollectionSet _visual_layer_visual_area_assets;
        AssetCollectionSet _visual_layer_visual_line_assets;
        GeoPlotterVisualProvider _visual_provider;
        UndoRedoManager _UndoManager;

        /// <summary>
        /// Kept in readonly fields for the life of the view model after the constructor registers
        /// them with the mouse down, move and up event managers.
        /// </summary>
        private readonly WeakEventListener<PlotterMouseEventArgs> _mouseDownListener;
        private readonly WeakEventListener<PlotterMouseEventArgs> _mouseMoveListener;
        private readonly WeakEventListener<PlotterMouseEventArgs> _mouseUpListener;

        public MapViewModel(LorroZo.Models.UserMap model)
        {
            Model = model;
            visual_layer_visual_area_assets = new AssetCollectionSet();
            // Reading ImageAggregator here creates the aggregator, so the overlay is backed by the
            // workspace background images.
            VisualAssetCollection overlay = new VisualAssetCollection(ImageAggregator.Assets, null, false);
            overlay.ExtentProvider = false;
            // The overlay sits at key 10 of the area set and has ExtentProvider turned off.
            visual_layer_visual_area_assets.Add(10, overlay);
            visual_layer_visual_line_assets = new AssetCollectionSet();
            // The line set is added to the list first and the area set second; the same two sets
            // are then added as visual layers 110 and 105.
            List<AssetCollectionSet> layers = new List<AssetCollectionSet>();
            layers.Add(visual_layer_visual_line_assets);
            layers.Add(visual_layer_visual_area_assets);
            GeoPlotterVisualProvider provider = new GeoPlotterVisualProvider(new LayerCollection(layers), true, 2, false, null);
            provider.ShowCrop = true;
            provider.ShowDraw = true;
            provider.ShowDropPin = true;
            VisualProvider = provider;
            VisualProvider.AddVisualLayer(105, visual_layer_visual_area_assets);
            VisualProvider.AddVisualLayer(110, visual_layer_visual_line_assets);
            // Must run after VisualProvider is assigned, because it uses the provider's
            // SelectionManager.
            _WaypointViewModelManager = new WaypointLayerViewModel(visual_layer_visual_line_assets, 300, VisualProvider.SelectionManager, false);
            VisualProvider.SelectionManager.WaypointViewModelManager = _WaypointViewModelManager;
            VisualProvider.ContextMenuGenerator = new AssetContextMenuGenerator(this);
            // Selection changes drive editing through SelectionManager_PropertyChanged.
            VisualProvider.SelectionManager.PropertyChanged += new PropertyChangedEventHandler(SelectionManager_PropertyChanged);
            // A dropped pin is handed straight to the waypoint manager as a new waypoint request.
            VisualProvider.GeoPlotterVisualPinDropped += new ItemEventHandler(WaypointViewModelManager.OnNewWaypointRequested);
            // One MapGroup per model group, in model order; MapGroups creates its collection on
            // first access.
            foreach (MapPath group in model.Groups)
            {
                MapGroups.Add(MapGroup.Create(group, this));
            }
            _mouseDownListener = new WeakEventListener<PlotterMouseEventArgs>(new EventHandler<PlotterMouseEventArgs>(draw_down));
            _mouseMoveListener = new WeakEventListener<PlotterMouseEventArgs>(new EventHandler<PlotterMouseEventArgs>(draw_moved));
            _mouseUpListener = new WeakEventListener<PlotterMouseEventArgs>(new EventHandler<PlotterMouseEventArgs>(draw_up));
            MouseDownEventManager.AddListener(VisualProvider, _mouseDownListener);
            MouseMoveEventManager.AddListener(VisualProvider, _mouseMoveListener);
            MouseUpEventManager.AddListener(VisualProvider, _mouseUpListener);
            // Drawing starts off; only SetEditingComponent turns it on, when an editable item is
            // chosen.
            VisualProvider.DrawEnabled = false;
            // Selecting the first group also makes it visible through the SelectedGroup setter.
            if (MapGroups.Count > 0)
            {
                SelectedGroup = MapGroups[0];
            }
        }

        /// <summary>
        /// Reacts to a single property of the selection manager. With an asset selected, groups are
        /// scanned in order and the first one that owns the asset is edited and selected. If no
        /// group owns it, nothing changes. If the selection is cleared, editing ends.
        /// </summary>
        private void SelectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ResourceStrings.Lookup(1109241676))
            {
                if (VisualProvider.SelectionManager.SelectedAsset != null)
                {
                    foreach (MapGroup group in MapGroups)
                    {
                        ItemModel item = group.GetGroupItem(VisualProvider.SelectionManager.SelectedAsset);
                        if (item != null)
                        {
                            SetEditingComponent(item, group);
                            SelectedGroup = group;
                            break;
                        }
                    }
                }
                else
                {
                    SetEditingComponent(null, null);
                }
            }
        }

        public LorroZo.Models.UserMap Model
        {
            get
            {
                return _Model;
            }
            private set
            {
                _Model = value;
            }
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get
            {
                return _WaypointViewModelManager;
            }
        }

        /// <summary>
        /// Built lazily from the workspace's BackgroundImage asset collection and reused
        /// afterwards.
        /// </summary>
        public ImageAggregatorService ImageAggregator
        {
            get
            {
                if (_ImageAggregator == null)
                {
                    _ImageAggregator = new ImageAggregatorService(WorkspaceManager.Instance.WorkspaceAssets[typeof(LorroZo.Models.BackgroundImage)]);
                }
                return _ImageAggregator;
            }
        }

        public AssetCollectionSet visual_layer_visual_area_assets
        {
            get
            {
                return _visual_layer_visual_area_assets;
            }
            private set
            {
                _visual_layer_visual_area_assets = value;
            }
        }

        public AssetCollectionSet visual_layer_visual_line_assets
        {
            get
            {
                return _visual_layer_visual_line_assets;
            }
            private set
            {
                _visual_layer_visual_line_assets = value;
            }
        }

        public GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return _visual_provider;
            }
            set
            {
                _visual_provider = value;
            }
        }

        /// <summary>
        /// Ends editing if any of the removed models is the one being edited; other models are
        /// ignored. The sequence must not be null.
        /// </summary>
        public void ClearRemovedComponent(IEnumerable<ItemModel> models)
        {
            foreach (var model in models)
            {
                if (model == this.EditingComponent)
                {
                    this.SetEditingComponent(null, null);
                }
            }
        }


        public PathEditor EditingPath
        {
            get
            {
                return _EditingPath;
            }
            // Raises a change notification on every set, even when the value is unchanged.
            set
            {
                _EditingPath = value;
                OnPropertyChanged(ResourceStrings.Lookup(1109134829));
            }
        }

        public ItemModel EditingComponent
        {
            get
            {
                return _editingcomponent;
            }
            // Raises two notifications on every set: one for EditingComponent and one looked up
            // from the resource table.
            set
            {
                _editingcomponent = value;
                OnPropertyChanged("EditingComponent");
                OnPropertyChanged(ResourceStrings.Lookup(1109134648));
            }
        }

        public Boolean PathSelected
        {
            get
            {
                return EditingComponent != null;
            }
        }

        /// <summary>
        /// Holds the last model passed to SetEditingComponent, including null. The editor is built
        /// from it or refreshed with it.
        /// </summary>
        ItemModel CompositeModel;

        /// <summary>
        /// Either ends editing or starts it, then updates group selection in both cases. Example: a
        /// non-null item in a group whose IsEditable is false disposes the editor and turns drawing
        /// off, yet that group still becomes SelectedGroup with the item as its SelectedItem. A
        /// null group with a non-null model counts as editable.
        /// </summary>
        public void SetEditingComponent( ItemModel model, MapGroup in_group)
        {
            CompositeModel = model;
            // && binds tighter than ||, so this reads model == null || (in_group != null &&
            // !in_group.IsEditable).
            if (model == null || in_group != null && ( !in_group.IsEditable))
            {
                if (EditingPath != null)
                {
                    // Dispose comes before the reference is dropped, so the old editor is released
                    // before the field is nulled.
                    EditingPath.Dispose();
                }
                EditingPath = null;
                EditingComponent = null;
                this.VisualProvider.DrawEnabled = false;
            }
            else
            {
                // Only assigns when the model changes, which avoids redundant notifications from
                // the setter.
                if (EditingComponent == null || EditingComponent != model)
                {
                    EditingComponent = model;
                    OnPropertyChanged(ResourceStrings.Lookup(1109134648));
                }

                // A single PathEditor is created once, bound to the line asset set and the
                // provider's selection manager. Later items reuse it through Refresh.
                if (EditingPath == null)
                {
                    EditingPath = new PathEditor(CompositeModel.editing_path, CompositeModel, visual_layer_visual_line_assets, this.VisualProvider, this.VisualProvider.SelectionManager);
                }
                else
                {
                    EditingPath.Refresh(CompositeModel.editing_path, CompositeModel);
                }

                this.VisualProvider.DrawEnabled = true;
            }
            // Clearing the old group's SelectedItem before switching groups leaves only one group
            // showing a selection.
            if (SelectedGroup != null)
            {
                SelectedGroup.SelectedItem = null;
            }
            if (in_group != null)
            {
                SelectedGroup = in_group;
            }
            if (SelectedGroup != null)
            {
                SelectedGroup.SelectedItem = model;
            }
            
        }

        #region Map Visualizer Events and Methods

        /// <summary>
        /// Acts only in Draw mode and only for the left button. It passes the plotter's custom-axis
        /// coordinates to the editor.
        /// </summary>
        private void draw_up(object s, PlotterMouseEventArgs e)
        {
            if (this.VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw)
            {
                if (e.LeftButton && this.EditingPath != null)
                {
                    EditingPath.MouseHandlerDrawClick(e.CustomXAxis, e.CustomYAxis);
                }
            }
        }

        /// <summary>
        /// Unlike draw_up, this forwards every move in Draw mode, whatever buttons are held.
        /// </summary>
        private void draw_moved(object s, PlotterMouseEventArgs e)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw)
            {
                if (this.EditingPath != null)
                {
                    EditingPath.MouseHandlerDrag(e.CustomXAxis, e.CustomYAxis);
                }
            }
        }

        /// <summary>
        /// Passes no coordinates; position data reaches the editor only through draw_moved and
        /// draw_up.
        /// </summary>
        private void draw_down(object s, PlotterMouseEventArgs e)
        {
            if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.Draw)
            {
                if (EditingPath != null)
                {
                    EditingPath.DrawMouseDown();
                }
            }
        }
        #endregion

        #region Mapgroup
        /// <summary>
        /// Created on first access, so the constructor can add groups without a separate
        /// initialisation step.
        /// </summary>
        public ObservableCollection<MapGroup> MapGroups
        {
            get
            {
                if (_MapGroups == null)
                {
                    _MapGroups = new ObservableCollection<MapGroup>();
                }
                return _MapGroups;
            }
        }

        public MapGroup SelectedGroup
        {
            get
            {
                return _SelectedGroup;
            }
            // A non-null group is made visible; setting null only notifies. The previously
            // selected group's visibility is left as it was.
            set
            {
                _SelectedGroup = value;
                OnPropertyChanged("SelectedGroup");
                if(SelectedGroup != null)
                    SelectedGroup.SetVisible(true);
            }
        }

        /// <summary>
        /// Returns the tree items of the first group that owns the asset, or null when no group
        /// owns it.
        /// </summary>
        public IList<object> FindGroupItems(SelectableItem asset)
        {
            foreach (var v in MapGroups)
            {
                if (v.GetGroupItem(asset) != null)
                {
                    return v.GetTreeItems();
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Created lazily with a null argument; ProvideMenuItems appends its menu items at the end
        /// of the context menu.
        /// </summary>
        public UndoRedoManager UndoManager
        {
            get
            {
                if (_UndoManager == null)
                {
                    _UndoManager = new UndoRedoManager(null);
                }
                return _UndoManager;
            }
        }

        /// <summary>
        /// The point list is copied before reduction, so the source line's path list is not
        /// changed while it is reduced. Depth and path type carry over, and epsilon is recorded as
        /// the simplified level. The line then takes the reduced points and the level.
        /// </summary>
        internal void SimplifyPath(GpsDepthPath line, double epsilon)
        {
            // Unlike SimplifyPaths, this does not compare SimplifiedLevel with epsilon, so it
            // always reduces the line.
            GpsDepthPath line2 = new GpsDepthPath(PointSimplifier.Simplify(new List<CoordinateRecord>(line.Path), epsilon), line.Depth_cm, 0L);
            
            line2.PathType = line.PathType;
            line2.SimplifiedLevel = epsilon;
            line.SetPath(line2.Path);
            line.SimplifiedLevel = line2.SimplifiedLevel;
        }

        /// <summary>
        /// Every element must be a GpsDepthPath, because the foreach cast throws otherwise. Lines
        /// already simplified at epsilon or higher are skipped, so repeating the same tolerance
        /// does nothing.
        /// </summary>
        internal void SimplifyPaths(IEnumerable<TrackBase> paths, double epsilon)
        {
            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            // The work runs on the UI thread, so the non-modal window can only repaint through
            // PumpDispatcherFrame inside the loop.
            ProgressWindow progressWindow = new ProgressWindow();
            ProgressReport progress = new ProgressReport();
            progress.OverallPercent = 0d;
            progress.ShowSubTasks = false;
            progress.IsIndeterminate = true;
            progressWindow.DataContext = progress;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.Owner = Application.Current.MainWindow;
            progress.OverallPercent = 0d;
            progressWindow.Show();

            List<GpsDepthPath> lines = new List<GpsDepthPath>();
            foreach (GpsDepthPath line in paths)
            {
                if (line.SimplifiedLevel < epsilon)
                {
                    lines.Add(line);
                }
            }

            List<GpsDepthPath> processed = new List<GpsDepthPath>();
            for (int i = 0; i < lines.Count; i++)
            {
                progress.TaskName = string.Format("Processing {0} / {1}{2}", i + 1, lines.Count, lines.Count == 1 ? string.Empty : "s");
                // Progress is set before each line is processed. Example: with 4 lines it shows 0,
                // 25, 50 and 75; the window closes without showing 100.
                double percent = ((double)i / (double)lines.Count * 100.0);
                progress.OverallPercent = percent;
                PumpDispatcherFrame();
                List<GpsDepthPath> t = processed;
                GpsDepthPath shape = new GpsDepthPath(PointSimplifier.Simplify(new List<CoordinateRecord>(lines[i].Path), epsilon), lines[i].Depth_cm, 0L);
                shape.PathType = lines[i].PathType;
                shape.SimplifiedLevel = epsilon;
                t.Add(shape);
                // The line takes the reduced points and the level, so the same tolerance skips it
                // next time.
                lines[i].SetPath(shape.Path);
                lines[i].SimplifiedLevel = shape.SimplifiedLevel;
            }
            // Raising MapGroups afterwards lets bindings pick up the changed paths. EndBusy pairs
            // with the BeginBusy call at the start.
            progressWindow.Close();
            OnPropertyChanged("MapGroups");
            (Application.Current.MainWindow as MainWindow2).EndBusy();
        }

        /// <summary>
        /// Pushes a nested dispatcher loop and queues its exit at Background priority. Queued work
        /// of higher priority, such as rendering, therefore runs before the loop ends and control
        /// returns.
        /// </summary>
        public static void PumpDispatcherFrame()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitDispatcherFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false ends the loop started by Dispatcher.PushFrame. The null return
        /// satisfies the DispatcherOperationCallback signature.
        /// </summary>
        public static object ExitDispatcherFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }

        public override string Name
        {
            get
            {
                return Model.Name;
            }
            // Renaming goes through RenameMapCommand, which is executed immediately, instead of
            // writing to the model; this setter raises no notification itself.
            set
            {
                RenameMapCommand rename = new RenameMapCommand(Model, value);
                rename.getExecute().Invoke();
            }
        }

        public GeographicExtent Extent
        {
            get
            {
                return Model.Extent;
            }
        }

        public override string ImageSource
        {
            get
            {
                return ResourceStrings.Lookup(1109147983);
            }
        }

        #region IMenuProvider Members

        /// <summary>
        /// Builds a new list on every call in this order: properties, delete, background-image
        /// chooser, separator, provider items, separator, undo/redo items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            List<object> items = new List<object>();

            MenuItem itemsAdd = new MenuItem();
            itemsAdd.Header = ResourceStrings.Lookup(1109245349);
            itemsAdd.Command = new RelayCommand((lhs) => ShowSettingsHandler.ShowMapProperties(Model, null));
            itemsAdd.Icon = new Image() { Source = new BitmapImage(new System.Uri(ResourceStrings.Lookup(1109245338))), Height = 16, Width = 16 };
            items.Add(itemsAdd);

            MenuItem itemDeleteArea = new MenuItem();
            itemDeleteArea.Header = ResourceStrings.Lookup(1109261561);
            // The delete command passes only this map's model to the workspace manager.
            itemDeleteArea.Command = new RelayCommand(o => WorkspaceManager.Instance.DeleteAssets(new List<NamedRecord>() { Model }, true));
            itemDeleteArea.Icon = new Image() { Source = new BitmapImage(new System.Uri(ResourceStrings.Lookup(1109242468))), Height = 16, Width = 16 };
            items.Add(itemDeleteArea);

            MenuItem itemMapChooser = new MenuItem() { Header = ResourceStrings.Lookup(1109147884) };
            itemMapChooser.Icon = new Image() { Source = new BitmapImage(new System.Uri(ResourceStrings.Lookup(1109147848))), Height = 20, Width = 20, Margin = new Thickness(-3) };

            // One submenu entry per workspace background image. Each lambda captures its own
            // bgImage because the variable is declared inside the loop.
            foreach (var image in WorkspaceManager.Instance.WorkspaceAssets[typeof(LorroZo.Models.BackgroundImage)])
            {
                var bgImage = (LorroZo.Models.BackgroundImage)image;

                var menuItem = new MenuItem()
                {
                    Header = bgImage.Name
                    ,
                    Command = new RelayCommand(o => FloatMapToTopAndZoomTo(bgImage.Extent))
                };

                itemMapChooser.Items.Add(menuItem);
            }
            items.Add(itemMapChooser);
            items.Add(new Separator());

            foreach (var item in this.VisualProvider.ProvideMenuItems())
            {
                items.Add(item);
            }

            items.Add(new Separator());

            foreach (var item in UndoManager.CreateMenuItems())
            {
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Sets the desired extent of the map to the given extent
        /// </summary>
        /// <param name="extent"></param>
        private void FloatMapToTopAndZoomTo( GeographicExtent extent)
        {

            // A null extent or a missing provider makes the command do nothing.
            if(extent != null && this.VisualProvider != null)
            {

                this.VisualProvider.DesiredExtent = extent;

            }

        }

        #endregion
    }
}

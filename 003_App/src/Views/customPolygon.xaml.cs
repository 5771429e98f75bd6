/*
 * Shows a map layer of user-drawn polygons. Items mirrors the model's HoledAreaPath list, one
 * MapPolygon wrapper per path. The constructor fills Items and registers a PolygonVisualLayer with
 * the map view at the layer's level. A weak collection-change listener keeps Items in step with
 * the model. Creating and deleting polygons goes through the map view's UndoManager. Opacity
 * scaling by area runs through a modal dialog whose OpacityScaler calls back into
 * ScaleOpacityByArea.
 */
namespace Views
{
    using LorroZo.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Layer of user defined polygons, i.e. areas
    /// </summary>
    public sealed class PolygonLayerViewModel : LayerViewModel
    {
        /// <summary>
        /// Model holding the paths of this layer
        /// </summary>
        private PolygonLayerModel areaCollection;

        /// <summary>
        /// Weak listener for changes of the model's paths
        /// </summary>
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> areaChangedListener;

        /// <summary>
        /// The visual layer of this layer
        /// </summary>
        private PolygonVisualLayer visualLayerAssets;

        /// <summary>
        /// The collection of map polygons
        /// We wrap the map polygons in the observable collection
        /// for data-binding purposes
        /// </summary>
        private ObservableCollection<MapPolygon> items;

        /// <summary>
        /// The model is stored and Items is filled before the visual layer is created and added at
        /// the map level that GetMapLevel derives from the model's level.
        /// </summary>
        public PolygonLayerViewModel( PolygonLayerModel c, MapViewModel d )
            : base( c, d )
        {
            this.areaCollection = c;
            this.RebuildItems();
            PolygonVisualLayer e = new PolygonVisualLayer( this );
            e.ExtentProvider = true;
            this.visualLayerAssets = e;
            this.VisualLayer = this.visualLayerAssets;
            d.visual_layer_visual_area_assets.AddLayer( this.GetMapLevel( this.areaCollection.Level ), this.visualLayerAssets );

            // use listeners and weak references to keep stuff more up to date with
            // background changes
            this.areaChangedListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(new EventHandler<NotifyCollectionChangedEventArgs>(OnAreaChange));
            // The listener is kept in a readonly field, so it lives as long as this view model and
            // keeps forwarding the model's collection changes to OnAreaChange.
            CollectionChangedEventManager.AddListener(this.areaCollection.Items, this.areaChangedListener);
        }

        /// <summary>
        /// Gets or sets the current map level
        /// </summary>
        public override int Level
        {
            get
            {
                return this.LayerModel.Level;
            }

            set
            {
                // Values outside 0 to 100 are ignored with no notification.
                if (value >= 0 && value <= 100)
                {
                    this.LayerModel.Level = value;

                    this.OnNotifyPropertyChanged(ResourceStrings.GetString(-904179699));
                    if (this.VisualLayer != null && this.MapView != null && this.MapView.visual_layer_visual_area_assets != null)
                    {
                        // The visual layer is removed and re-added so it sits at the map level for
                        // the new value.
                        this.MapView.visual_layer_visual_area_assets.RemoveLayer(this.VisualLayer);
                        this.MapView.visual_layer_visual_area_assets.AddLayer(this.GetMapLevel(this.Level), this.VisualLayer);
                    }

                    // The update command is built and invoked directly, not through the
                    // UndoManager.
                    new MapPathsUpdateCommand(this.LayerModel).getExecute().Invoke();
                }
            }
        }

        /// <summary>
        /// Suspends updates of the polygons in this layer
        /// </summary>
        protected override void SuspendUpdates()
        {
            // Sets the flag on every wrapper currently in Items. Wrappers added later do not get
            // it.
            foreach (MapPolygon mp in this.Items)
            {
                mp.updates_suspended = true;
            }
        }

        /// <summary>
        /// Resumes updates of the polygons in this layer
        /// </summary>
        protected override void ResumeUpdates()
        {
            foreach (MapPolygon mp in this.Items)
            {
                mp.updates_suspended = false;
            }
        }

        /// <summary>
        /// Available if the component being edited
        /// is one of my polygons
        /// </summary>
        /// <returns>Path to edit points</returns>
        public override MapPath EditingPath
        {
            get
            {
                // The editing path is returned only when the component being edited is one of this
                // layer's polygons.
                if (this.MapView.EditingComponent != null && this.Items.Contains<IMapComponent>(this.MapView.EditingComponent))
                {
                    return this.MapView.EditingPath;
                }

                return null;
            }
        }

        protected override eVisualPlotterMouseMode GetDefaultTool()
        {
            return eVisualPlotterMouseMode.Select;
        }

        protected override void CreatePolygonsWithUndo(List<AreaPolygon> c)
        {
            List<object> commands = new List<object>();

            foreach (AreaPolygon p in c)
            {
                // Each polygon becomes a CustomPolygon path with default attributes. All paths go
                // into one AddPathsCommand so a single undo removes them together. An empty list
                // executes no command.
                HoledAreaPath path = new HoledAreaPath(AreaPolygon.ePathType.CustomPolygon, p, null, 0, 0, -1);
                path.SetAttributes(new PathAttributes());
                commands.Add(path);
            }

            if (commands.Count > 0)
            {
                this.MapView.UndoManager.Execute(new AddPathsCommand(this.MapView.Model, AreaPolygon.ePathType.CustomPolygon, commands));
            }            
        }

        protected override void AddNewPolygon()
        {
            // The new path starts with an empty point list, ready to be drawn.
            HoledAreaPath newpath = new HoledAreaPath(AreaPolygon.ePathType.CustomPolygon, new AreaPolygon(new List<MapPoint>(), 0, 0), null, 0, 0, -1);
            newpath.SetAttributes(new PathAttributes());

            // undo/redo
            this.MapView.UndoManager.Execute(new AddPathsCommand(this.MapView.Model, AreaPolygon.ePathType.CustomPolygon, new List<object> { newpath }));

            // add polygon, change and display editing and selected layers
            this.MapView.SelectMapComponent(this.Items.FirstOrDefault(c => c.Area == newpath), this);
        }

        public override void SelectShape( IMapComponent shape )
        {
            MapPolygon polygon = shape as MapPolygon;
            // Looks for the visual whose map_polygon is this polygon. The selection changes only
            // when one is found.
            MapVisual visual = this.visualLayerAssets.VisualAssets.FirstOrDefault(v => (v as DrawingBoardVisual).map_polygon == polygon);
            if (visual != null)
            {
                this.MapView.VisualProvider.SelectionManager.UpdateSelection(visual, false);
            }
        }

        public override IMapComponent FindItemForVisual(MapVisual c)
        {
            DrawingBoardVisual dr = c as DrawingBoardVisual;
            // The found polygon becomes the only selected item, replacing the earlier selection.
            if (dr != null && Items.Contains(dr.map_polygon))
            {
                SelectedItem = dr.map_polygon;
                SelectedItems.Clear();
                SelectedItems.Add(SelectedItem);
                return SelectedItem;
            }
            return null;
        }

        /// <summary>
        /// Fills the collection of map polygons from the paths of the model
        /// </summary>
        private void RebuildItems()
        {
            // Appends without clearing. OnAreaChange clears Items before calling this on Reset.
            foreach (HoledAreaPath path in this.areaCollection.Items)
            {
                this.Items.Add(new MapPolygon(path, this));
            }
        }

        /// <summary>
        /// Changes the collection of map polygons that are based on the collection of paths
        /// </summary>
        /// <param name="sender">object raising the event</param>
        /// <param name="e">Event specifics</param>
        private void OnAreaChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries neither list, so the items are rebuilt from the model's paths.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.Items.Clear();
                this.RebuildItems();
                return;
            }
            // Old items are removed before new ones are added. A Replace or Move therefore puts
            // the new wrapper at the end of Items, not at its former position.
            if (e.OldItems != null)
            {
                foreach (HoledAreaPath cp in e.OldItems)
                {
                    // could be slow
                    MapPolygon cpr = this.Items.FirstOrDefault(c => c.Area == cp);
                    if (cpr != null)
                    {
                        this.Items.Remove(cpr);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (HoledAreaPath pw in e.NewItems)
                {
                    this.Items.Add(new MapPolygon(pw, this));
                }
            }
        }

        /// <summary>
        /// Gets or sets the colour palette
        /// </summary>
        public ColorPalette Palette
        {
            get
            {
                return this.areaCollection.Palette;
            }

            set
            {
                this.areaCollection.Palette = value;
                this.OnNotifyPropertyChanged(ResourceStrings.GetString(-904157935));
            }
        }

        /// <summary>
        /// Gets the collection of user defined polygons 
        /// </summary>
        public ObservableCollection<MapPolygon> Items
        {
            get
            {
                // Created on first access, which is the RebuildItems call in the constructor.
                if (this.items == null)
                {
                    this.items = new ObservableCollection<MapPolygon>();
                }

                return this.items;
            }
        }

        /// <summary>
        /// Deletes the selected items
        /// </summary>
        protected override void OnDelete()
        {
            // An empty selection creates no command.
            if (this.SelectedItems.Count == 0)
            {
                return;
            }

            List<object> components = new List<object>();
            // The command deletes the underlying paths, not the wrappers. The wrappers are removed
            // when the model's collection change reaches OnAreaChange.
            foreach (MapPolygon cpr in this.SelectedItems)
            {
                components.Add(cpr.Area);
            }

            this.MapView.UndoManager.Execute(new DeletePathsCommand(this.areaCollection, components));
            this.MapView.SelectionCleanup(this.SelectedItems);
        }

        public ICommand ScaleOpacity
        {
            get
            {
                // A new RelayCommand is returned on each read.
                return new RelayCommand(OnScaleOpacity);
            }
        }

        public void ScaleOpacityByArea(IEnumerable<MapPolygon> selection, int lower, int upper, bool invert)
        {
            // Updates stay suspended for the whole scaling. The early return below resumes them
            // too.
            this.SuspendUpdates();

            double lowRange = Double.MaxValue;
            double highRange = Double.MinValue;
            foreach (var mp in selection)
            {
                lowRange = Math.Min(mp.Area.GetArea(), lowRange);
                highRange = Math.Max(mp.Area.GetArea(), highRange);
            }

            // With one polygon, or with all areas equal, the range is zero, so no opacity is
            // changed.
            if (Math.Abs(highRange-lowRange) < 0.000001)
            {
                this.ResumeUpdates();
                return; // dont want to divide by zero!
            }

            List<object> undoCommands = new List<object>();
            foreach (var mp in selection)
            {
                // Example with areas 10, 20 and 30, lower 1, upper 255 and invert false: 10 gives
                // ratio 0, flipped to 1, so opacity is 255 + 1 × (1 − 255) = 1. Area 20 gives 128,
                // and area 30 gives 255. With invert true, the smallest area gets 255 and the
                // largest gets 1.
                double ratio = (mp.Area.GetArea() - lowRange)/(highRange - lowRange);
                if (!invert)
                    ratio = 1 - ratio;
                // The cast truncates toward zero.
                mp.AT5StyleViewModel.Opacity = (int)(upper + ratio*(lower - upper));
                // State is captured after the new opacity is set. The FixMapComponentsCommand is
                // invoked directly, not through the UndoManager.
                undoCommands.Add(mp.CaptureStyleState());
            }

            new FixMapComponentsCommand(undoCommands).getExecute().Invoke();
            this.ResumeUpdates();
        }

        private void ShowOpacityDialog(IEnumerable<MapPolygon> selection)
        {
            // Modal dialog centred on the main window, bound to an OpacityScaler for the given
            // polygons.
            var dlg = new CustomPolygonOpacityStrength();
            dlg.DataContext = new OpacityScaler(this, selection);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        public override List<object> GetContextMenuItems()
        {
            List<object> context = base.GetContextMenuItems();

            // get all selected polygons
            List<MapPolygon> selectedPolygons = new List<MapPolygon>();
            foreach (IMapComponent mp in this.SelectedItems)
                selectedPolygons.Add(mp as MapPolygon);

            // The menu entry appears only with more than one selected item, and scales just that
            // selection. ScaleOpacity scales every item in the layer.
            if (selectedPolygons.Count > 1)
            {
                context.Add(new Separator());
                context.Add(new MenuItem() { Header = ResourceStrings.GetString(-904256768), Command = new RelayCommand(new Action<object>(list => { this.ShowOpacityDialog(selectedPolygons); })) });
            }

            return context;
        }

        private void OnScaleOpacity(object c)
        {
            // The command parameter is ignored and all Items are scaled.
            this.ShowOpacityDialog(this.Items);
        }

        /// <summary>
        /// Binding target for the opacity dialog. It holds the polygons and the lower and upper
        /// opacity bounds, which start at 1 and 255. Up passes invert false, so larger areas get
        /// the upper bound. Down passes invert true, so smaller areas get it.
        /// </summary>
        internal sealed class OpacityScaler
        {
            private IEnumerable<MapPolygon> listbox;

            private PolygonLayerViewModel v;

            private int scaleOpacityLower;

            private int scaleOpacityUpper;

            internal OpacityScaler(PolygonLayerViewModel v, IEnumerable<MapPolygon> listbox)
            {
                this.v = v;
                this.listbox = listbox;

                this.ScaleOpacityLower = 1;
                this.ScaleOpacityUpper = 255;
            }

            public ICommand ScaleOpacityUp
            {
                get
                {
                    // A new command is returned on each read, as with ScaleOpacityDown.
                    return new RelayCommand(OnScaleOpacityUp);
                }
            }

            public ICommand ScaleOpacityDown
            {
                get
                {
                    return new RelayCommand(OnScaleOpacityDown);
                }
            }

            public int ScaleOpacityLower
            {
                get
                {
                    return this.scaleOpacityLower;
                }

                set
                {
                    // The bounds take any value the dialog sets, and ScaleOpacityByArea uses them
                    // as given.
                    this.scaleOpacityLower = value;
                }
            }

            public int ScaleOpacityUpper
            {
                get
                {
                    return this.scaleOpacityUpper;
                }

                set
                {
                    this.scaleOpacityUpper = value;
                }
            }

            private void OnScaleOpacityUp(object c)
            {
                this.v.ScaleOpacityByArea(listbox, ScaleOpacityLower, ScaleOpacityUpper, false);
            }

            private void OnScaleOpacityDown(object c)
            {
                this.v.ScaleOpacityByArea(listbox, ScaleOpacityLower, ScaleOpacityUpper, true);
            }
        }
    }
}

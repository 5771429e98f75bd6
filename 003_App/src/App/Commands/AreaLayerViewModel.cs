/*
 * Presents an area layer as a list of AreaItemViewModel wrappers and keeps that list in step with
 * the layer model's Items collection through a weak collection-changed listener. The constructor
 * loads the wrappers, creates the VisualAreaLayer and inserts it into the context's visual layer
 * list at the position GetLayerIndex gives for the layer's level. The Level setter moves that
 * visual when the level changes. Polygon creation and palette changes go through the context's
 * UndoManager as single actions. Opacity scaling maps each area's size linearly onto an opacity
 * range, with updates suspended on every item during the pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Commands
{
    public sealed class AreaLayerViewModel : LayerViewModelBase
    {
        AreaLayer areaLayer;
        /// <summary>
        /// Kept in a field because WPF weak event managers hold listeners weakly; without this
        /// reference the listener could be collected and area changes would stop arriving.
        /// </summary>
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> itemsChangedListener;
        VisualAreaLayer visualAreaLayer;
        ObservableCollection<AreaItemViewModel> items;
        public AreaLayerViewModel(AreaLayer layer, MapLayerContext context)
            : base(layer, context)
        {
            areaLayer = layer;
            LoadItems();
            visualAreaLayer = new VisualAreaLayer(this) { ExtentProvider = true };
            VisualLayer = visualAreaLayer;
            context.visual_layer_visual_area_assets.Insert(GetLayerIndex(areaLayer.Level), visualAreaLayer);
            itemsChangedListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(OnAreasChanged);
            // Subscribing through CollectionChangedEventManager keeps the layer's collection from
            // holding this view model alive.
            CollectionChangedEventManager.AddListener(areaLayer.Items, itemsChangedListener);
        }

        public override int Level
        {
            get
            {
                return Layer.Level;
            }
            set
            {
                // Values outside 0 to 100 are ignored: the layer keeps its level and no
                // notification is raised.
                if (value >= 0 && value <= 100)
                {
                    Layer.Level = value;
                    RaisePropertyChanged(ResourceStrings.Get(1109211527));
                    if (VisualLayer != null && Context != null && Context.visual_layer_visual_area_assets != null)
                    {
                        // The visual is removed before it is inserted again, so it appears only
                        // once, at the index GetLayerIndex returns for the new level.
                        Context.visual_layer_visual_area_assets.Remove(VisualLayer);
                        Context.visual_layer_visual_area_assets.Insert(GetLayerIndex(Level), VisualLayer);
                    }
                    new ChangeNotifier(Layer).GetNotifyAction().Invoke();
                }
            }
        }

        /// <summary>
        /// Sets the flag on every wrapper so per-item updates can be held back during a bulk
        /// change; ResumeUpdates clears it again.
        /// </summary>
        protected override void SuspendUpdates()
        {
            foreach (var s in this.Items)
            {
                s.updates_suspended = true;
            }
        }

        protected override void ResumeUpdates()
        {
            foreach (var s in this.Items)
            {
                s.updates_suspended = false;
            }
        }

        public override EditingPathInfo EditingPath
        {
            get
            {
                // An edit is reported only when its component belongs to this layer; edits in
                // other layers give null.
                if (Context.EditingComponent != null && Items.Contains(Context.EditingComponent))
                {
                    return Context.EditingPath;
                }
                return null;
            }
        }

        protected override EditModeKind EditMode
        {
            get
            {
                return EditModeKind.CustomPolygon;
            }
        }

        protected override void AddPolygons(System.Collections.Generic.List<MapPath> paths)
        {
            // All new areas are collected so that one UndoPathAction covers the whole batch and a
            // single undo removes it; an empty input records no action.
            var areas = new System.Collections.Generic.List<object>();
            foreach (var path in paths)
            {
                var area = new Area(MapPath.ePathType.CustomPolygon, path, null, 0d, 0d, -1);
                area.SetStyle(new PathStyle());
                areas.Add(area);
            }
            if (areas.Count > 0)
            {
                Context.UndoManager.Execute(new UndoPathAction(Context.Model, MapPath.ePathType.CustomPolygon, areas));
            }
        }

        protected override void AddNewPolygon()
        {
            var area = new Area(MapPath.ePathType.CustomPolygon,
                new MapPath(new System.Collections.Generic.List<PathPoint>(), 0d, 0), null, 0d, 0d, -1);
            area.SetStyle(new PathStyle());
            Context.UndoManager.Execute(new UndoPathAction(Context.Model, MapPath.ePathType.CustomPolygon, new System.Collections.Generic.List<object>() { area }));

            // The lookup expects Items to hold a wrapper for the new area once Execute returns; if
            // none is found, BeginEdit is called with null.
            var item = Items.FirstOrDefault(c => c.Area == area);
            Context.BeginEdit(item, this);
        }

        public override void SelectItem(SelectableItem p)
        {
            var visual = visualAreaLayer.VisualAssets.FirstOrDefault(c => (c as PolygonVisual).map_polygon == p as AreaItemViewModel);
            if (visual != null)
            {
                Context.VisualProvider.SelectionManager.Select(visual, false);
            }
        }

        public override SelectableItem GetItemForVisual(VisualAsset visual)
        {
            var pv = visual as PolygonVisual;
            // Besides returning the item, this replaces the selection so that it holds only the
            // clicked polygon; visuals from other layers return null and leave the selection
            // unchanged.
            if (pv != null && Items.Contains(pv.map_polygon))
            {
                SelectedItem = pv.map_polygon;
                SelectedItems.Clear();
                SelectedItems.Add(SelectedItem);
                return SelectedItem;
            }

            return null;
        }

        private void LoadItems()
        {
            foreach (var area in areaLayer.Items)
            {
                Items.Add(new AreaItemViewModel(area, this));
            }
        }

        private void OnAreasChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are handled before new ones, so a Replace ends with only the new item.
            // Reset carries neither list, so Items is rebuilt from the layer's collection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.Items.Clear();
                LoadItems();
                return;
            }
            if (e.OldItems != null)
            {
                foreach (Area oldItem in e.OldItems)
                {
                    // Matched by the wrapped Area reference; an old item with no wrapper is
                    // skipped.
                    var match = this.Items.FirstOrDefault(c => c.Area == oldItem);
                    if (match != null)
                        this.Items.Remove(match);
                }
            }

            if (e.NewItems != null)
            {
                foreach (Area newItem in e.NewItems)
                {
                    this.Items.Add(new AreaItemViewModel(newItem, this));
                }
            }
        }

        public DepthPalette Palette
        {
            get { return areaLayer.Palette; }
            set
            {
                areaLayer.Palette = value;
                RaisePropertyChanged(ResourceStrings.Get(1109251265));
            }
        }

        public ObservableCollection<AreaItemViewModel> Items
        {
            // Created on first use, so LoadItems can run from the constructor before anything else
            // has touched the collection.
            get { return items ?? (items = new ObservableCollection<AreaItemViewModel>()); }
        }

        protected override void ApplyAreaChanges()
        {
            // With nothing selected, no undo action is recorded and nothing is refreshed.
            if (SelectedItems.Count == 0)
            {
                return;
            }
            var areas = new System.Collections.Generic.List<object>();
            foreach (AreaItemViewModel item in SelectedItems)
            {
                areas.Add(item.Area);
            }
            // One undo action covers every selected area, then the selected wrappers are
            // refreshed.
            Context.UndoManager.Execute(new AreaPaletteUndoAction(areaLayer, areas));

            Context.RefreshItems(SelectedItems);
        }

        public ICommand ScaleOpacity
        {
            // A new RelayCommand is built on each read; it opens the dialog for all items in the
            // layer.
            get { return new RelayCommand(OnScaleOpacity); }
        }

        public void ScaleOpacityBetween(System.Collections.Generic.IEnumerable<AreaItemViewModel> areas, int from, int to, bool desc)
        {
            SuspendUpdates();
            var min = double.MaxValue;
            var max = double.MinValue;
            foreach (var area in areas)
            {
                min = Math.Min(area.Area.GetArea(), min);
                max = Math.Max(area.Area.GetArea(), max);
            }

            // When all areas are the same size the range is zero and cannot serve as a divisor, so
            // no opacity changes and updates are resumed before returning.
            if (Math.Abs(max - min) < 0.000001)
            {
                ResumeUpdates();
                return;
            }
            var ids = new System.Collections.Generic.List<object>();
            foreach (var item in areas)
            {
                // For example, with from 1, to 255 and desc false, the smallest area gets
                // normalized 0, flipped to 1, giving 255 + 1 × (1 − 255) = 1; the largest gets
                // 255; one halfway between gets 128. With desc true the order reverses, so the
                // smallest area is most opaque. The cast truncates toward zero.
                var normalized = (item.Area.GetArea() - min) / (max - min);
                if (!desc)
                {
                    normalized = 1 - normalized;
                }
                item.AT5StyleViewModel.Opacity = (int)(to + (normalized * (from - to)));
                ids.Add(item.GetId());
            }

            // A single notification lists the ids of every changed item and is sent before
            // per-item updates resume.
            new ItemsChangedNotifier(ids).GetNotifyAction().Invoke();
            ResumeUpdates();
        }

        private void ShowScaleOpacityDialog(System.Collections.Generic.IEnumerable<AreaItemViewModel> areas)
        {
            var window = new OpacityDialog
            {
                DataContext = new ScaleOpacityDialogViewModel(this, areas)
            };

            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Owned by the main window, so it opens centred on it and blocks it until closed.
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
        }

        internal sealed class ScaleOpacityDialogViewModel
        {
            private System.Collections.Generic.IEnumerable<AreaItemViewModel> areas;
            private AreaLayerViewModel owner;
            private int lower;
            private int upper;

            internal ScaleOpacityDialogViewModel(AreaLayerViewModel owner, System.Collections.Generic.IEnumerable<AreaItemViewModel> areas)
            {
                this.owner = owner;
                this.areas = areas;
                // Defaults to the range 1 to 255, which the dialog can change before either
                // command runs.
                ScaleOpacityLower = 1;
                ScaleOpacityUpper = 255;
            }

            public ICommand ScaleOpacityUp
            {
                get
                {
                    return new RelayCommand((System.Action<object>)(c =>
                    {
                        // Passes desc false, so larger areas end up more opaque.
                        owner.ScaleOpacityBetween(areas, ScaleOpacityLower, ScaleOpacityUpper, false);
                    }));
                }
            }

            public ICommand ScaleOpacityDown
            {
                get { return new RelayCommand(ScaleDown); }
            }

            public int ScaleOpacityLower
            {
                get { return lower; }
                set { lower = value; }
            }

            public int ScaleOpacityUpper
            {
                get { return upper; }
                set { upper = value; }
            }

            private void ScaleDown(object c)
            {
                owner.ScaleOpacityBetween(areas, ScaleOpacityLower, ScaleOpacityUpper, true);
            }
        }

        private void OnScaleOpacity(object c)
        {
            // Works on the layer's live Items collection rather than a copy.
            ShowScaleOpacityDialog(Items);
        }


        public override System.Collections.Generic.List<object> GetContextMenuItems()
        {
            var parentContext = base.GetContextMenuItems();
            var selectedPolygons = new System.Collections.Generic.List<AreaItemViewModel>();
            foreach (var item in this.SelectedItems)
            {
                selectedPolygons.Add(item as AreaItemViewModel);
            }
            // The scaling entry appears only when more than one polygon is selected; the dialog
            // works on the list captured when the menu was built.
            if (selectedPolygons.Count > 1)
            {
                parentContext.Add(new Separator());
                parentContext.Add(new MenuItem
                {
                    Header = (ResourceStrings.Get(1109143472)),
                    Command = new RelayCommand(c => ShowScaleOpacityDialog(selectedPolygons))
                });
            }
            return parentContext;
        }
    }
}

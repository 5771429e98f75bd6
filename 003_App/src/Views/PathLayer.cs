/*
 * Shows a collection of GpsDepthPath objects on the map as rd items, together with a line-asset
 * layer. The constructor fills Items from the collection and registers an ajn layer in the view
 * model's visual_layer_visual_line_assets. It also listens weakly to the collection so that
 * removals and additions are mirrored into Items. The Level setter moves that layer to a new key.
 * Converting, adding and deleting paths run as commands through jbv.UndoManager, and the nested
 * filter classes match by reference.
 */
namespace Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;

    public sealed class PathLayer : MapGroup
    {
        private z pathCollection;
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> collectionChangedHandler;
        private ajn lineAssetLayer;
        private ObservableCollection<rd> items;
        public PathLayer(z c, MapViewModel d)
            : base(c, d)
        {
            // Must be set before LoadItems, which reads pathCollection.Items.
            pathCollection = c;
            LoadItems();
            PathLayer s = this;
            ajn e = new ajn(this);
            e.ExtentProvider = true;
            s.lineAssetLayer = e;
            // The same layer is kept in the inherited jbu, which the Level setter removes and
            // re-adds.
            jbu = lineAssetLayer;
            // The line-asset layer is placed 100 above this layer's computed level, here and in
            // the Level setter.
            d.visual_layer_visual_line_assets.Add(jcf(Level) + 100, lineAssetLayer);
            // Through CollectionChangedEventManager the collection holds this listener only
            // weakly, so the subscription alone does not keep the layer alive. Removed paths are
            // handled before new ones.
            collectionChangedHandler = new WeakEventListener<NotifyCollectionChangedEventArgs>(delegate (object v, NotifyCollectionChangedEventArgs x)
            {
                if (x.OldItems != null)
                {
                    foreach (GpsDepthPath ab in x.OldItems)
                    {
                        PathItemFilter filter = new PathItemFilter();
                        filter.targetPath = ab;
                        // Matching is by reference, so a different GpsDepthPath with equal content
                        // would not match and its item would stay.
                        rd tf = Items.FirstOrDefault(filter.MatchesPathItem);
                        if (tf != null)
                        {
                            Items.Remove(tf);
                        }
                    }
                }
                if (x.NewItems != null)
                {
                    foreach (GpsDepthPath f in x.NewItems)
                    {
                        Items.Add(new rd(f, this));
                    }
                }
            });
            CollectionChangedEventManager.AddListener((INotifyCollectionChanged)pathCollection.Items, (IWeakEventListener)collectionChangedHandler);
        }
        public override int Level
        {
            get
            {
                return jbw.Level;
            }
            set
            {
                // Values outside 0 to 100 are ignored and raise no notification; for example Level
                // = 150 leaves jbw.Level as it was.
                if (value >= 0 && value <= 100)
                {
                    jbw.Level = value;
                    OnPropertyChanged(ResourceStrings.Lookup(-904179699));
                    // Removing before adding keeps a single entry, keyed by the new level: if
                    // jcf(Level) gave 20, the key would be 120.
                    if (jbu != null && jbv != null && jbv.visual_layer_visual_line_assets != null)
                    {
                        jbv.visual_layer_visual_line_assets.Remove(jbu);
                        jbv.visual_layer_visual_line_assets.Add(jcf(Level) + 100, jbu);
                    }
                    new tt(jbw).getExecute().Invoke();
                }
            }
        }
        /// <summary>
        /// Sets updates_suspended on each item currently in Items; ResumeUpdates clears it on the
        /// same set.
        /// </summary>
        protected override void SuspendUpdates()
        {
            foreach (rd c in Items)
            {
                c.updates_suspended = true;
            }
        }
        protected override void ResumeUpdates()
        {
            foreach (rd c in Items)
            {
                c.updates_suspended = false;
            }
        }
        /// <summary>
        /// Returns the view model's editing path only when its editing component is one of this
        /// layer's items; otherwise null.
        /// </summary>
        public override PathEditor EditingPath
        {
            get
            {
                if (jbv.EditingComponent != null && Items.Contains(jbv.EditingComponent))
                {
                    return jbv.EditingPath;
                }
                return null;
            }
        }
        protected override aey GetVisualKind()
        {
            return default(aey);
        }
        /// <summary>
        /// Each path is switched to CustomPath with a new amm style in place before the undoable
        /// command runs; an empty list issues no command.
        /// </summary>
        protected override void ConvertToCustomPaths(List<GpsDepthPath> c)
        {
            List<object> d = new List<object>();
            foreach (GpsDepthPath e in c)
            {
                e.PathType = GpsDepthPath.ePathType.CustomPath;
                e.AT5Style = new amm();
                d.Add(e);
            }
            if (d.Count > 0)
            {
                jbv.UndoManager.Execute(new ani(jbv.Model, GpsDepthPath.ePathType.CustomPath, d));
            }
        }
        /// <summary>
        /// The new path is empty, with no coordinates and zero values. Its item is found only if
        /// running the command has already added an rd for it to Items; otherwise kzi receives
        /// null.
        /// </summary>
        protected override void AddCustomPath()
        {
            PathLayer.PathSelectionFilter e = new PathLayer.PathSelectionFilter();
            PathLayer.PathSelectionFilter s = e;
            s.targetPath = new GpsDepthPath(new List<CoordinateRecord>(),0d, 0L);
            s.targetPath.PathType = GpsDepthPath.ePathType.CustomPath;
            s.targetPath.AT5Style = new amm();
            jbv.UndoManager.Execute(new ani(jbv.Model, GpsDepthPath.ePathType.CustomPath, new List<object>() { s.targetPath }));
            jbv.kzi(Items.FirstOrDefault(s.MatchesPathItem), this);
        }
        /// <summary>
        /// Only an adi asset whose Path is in Items selects anything, and that item then replaces
        /// the whole selection. Otherwise this returns null and leaves the selection unchanged.
        /// </summary>
        public override ItemModel SelectItemForAsset(SelectableItem c)
        {
            adi d = c as adi;
            if (d != null)
            {
                if (Items.Contains(d.Path))
                {
                    SelectedItem = d.Path;
                    SelectedItems.Clear();
                    SelectedItems.Add(SelectedItem);
                    return SelectedItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the visual asset whose Path is the given item and passes it to the selection
        /// manager's hfp with false; if nothing matches, nothing happens.
        /// </summary>
        public override void __n938b8fdce612b7982448ff8d(ItemModel c)
        {
            PathLayer.VisualAssetFilter e = new PathLayer.VisualAssetFilter();
            e.targetItem = c as rd;
            SelectableItem d = lineAssetLayer.VisualAssets.FirstOrDefault(e.MatchesItem);
            if (d != null)
            {
                jbv.VisualProvider.SelectionManager.hfp(d, false);
            }
        }
        private void LoadItems()
        {
            foreach (GpsDepthPath c in pathCollection.Items)
            {
                Items.Add(new rd(c, this));
            }
        }
        public ObservableCollection<rd> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<rd>();
                }
                return items;
            }
        }
        /// <summary>
        /// Does nothing when the selection is empty; otherwise the Path of each selected rd goes
        /// into one lp command, and then kzh receives the selection.
        /// </summary>
        protected override void __n9bd4eb12abda14a9874a594c()
        {
            if (SelectedItems.Count == 0)
            {
                return;
            }
            List<object> c = new List<object>();
            foreach (rd d in SelectedItems)
            {
                c.Add(d.Path);
            }
            jbv.UndoManager.Execute(new lp(pathCollection, c));
            jbv.kzh(SelectedItems);
        }
        private sealed class VisualAssetFilter
        {
            public rd targetItem;
            public VisualAssetFilter()
            {
            }
            public bool MatchesItem(SelectableItem c)
            {
                return (object)(c as adi).Path == (object)targetItem;
            }
        }
        private sealed class PathItemFilter
        {
            public GpsDepthPath targetPath;
            public PathItemFilter()
            {
            }
            public bool MatchesPathItem(rd c)
            {
                return (object)c.Path == (object)targetPath;
            }
        }
        private sealed class PathSelectionFilter
        {
            public GpsDepthPath targetPath;
            public PathSelectionFilter()
            {
            }
            public bool MatchesPathItem(rd c)
            {
                return (object)c.Path == (object)targetPath;
            }
        }
    }
}

/*
 * Keeps a list of WaypointsEditorViewModel items in step with the WaypointCollection entries among
 * the workspace assets. The static constructor creates the single instance, and the private
 * constructor fills the list from the collections present. After that, a collection-changed
 * listener adds and removes items as the assets change. The active set falls back to the first
 * item when none is chosen, which also drives whether the delete command can run. Commands select
 * a new collection after it is created, show or hide every layer, or delete the active set through
 * WorkspaceManager.
 */
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Views
{
    /// <summary>
    /// Single shared view model mirroring the workspace's waypoint collections as
    /// WaypointsEditorViewModel items, with the active set and display options.
    /// </summary>
    public sealed class WaypointCollectionsViewModel : ViewModelBase2
    {
        /// <summary>
        /// Each item wraps one WaypointCollection model; the listener below matches items to models
        /// by reference.
        /// </summary>
        private readonly NotifyingCollection<WaypointsEditorViewModel> _waypointCollectionViewModels;
        private UndoRedoManager _undoManager;
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _modelsChangedListener;
        private readonly WeakEventListener<EventArgs> _onClearAllListener;
        private readonly NotifyingCollection<NamedRecord> _models;
        /// <summary>
        /// Created once in the static constructor, so every caller of Instance shares the same list
        /// and options.
        /// </summary>
        private static readonly WaypointCollectionsViewModel _instance;
        private WaypointsEditorViewModel _activeWaypointSet;
        private bool _pinSize;
        private bool _showLabels;

        static WaypointCollectionsViewModel()
        {
            _instance = new WaypointCollectionsViewModel();
        }

        private WaypointCollectionsViewModel()
        {
            _waypointCollectionViewModels = new NotifyingCollection<WaypointsEditorViewModel>();

            // This is the workspace's asset collection for WaypointCollection. Entries of other
            // types are skipped with OfType or never wrapped.
            _models = WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)];
            _modelsChangedListener = new WeakEventListener<NotifyCollectionChangedEventArgs>((s, a) =>
            {
                // Removals run before additions, so a replace event swaps the old item for a new
                // one. Models with no matching item are ignored.
                if (a.OldItems != null)
                {
                    foreach (WaypointCollection waypointCollection in a.OldItems)
                    {
                        var model = WaypointCollectionViewModels.FirstOrDefault(x => x.Model == waypointCollection);
                        if (model != null)
                        {
                            WaypointCollectionViewModels.Remove(model);
                            // This compares the stored choice through the getter, so removing the
                            // first item clears the selection even when it was only the fallback.
                            if (ActiveWaypointSet == model)
                            {
                                ActiveWaypointSet = null;
                            }
                        }
                    }
                }
                // New items go to the end of the list, so the fallback active set stays the first
                // collection seen.
                if (a.NewItems != null)
                {
                    foreach (WaypointCollection waypointCollection in a.NewItems)
                    {
                        var vm = new WaypointsEditorViewModel(waypointCollection, null);
                        WaypointCollectionViewModels.Add(vm);
                    }
                }
            });
            // Existing collections are wrapped before the listener is attached, so each one gets
            // exactly one item from this loop.
            foreach (var waypointCollection in _models.OfType<WaypointCollection>())
            {
                _waypointCollectionViewModels.Add(new WaypointsEditorViewModel(waypointCollection, null));
            }
            // CollectionChangedEventManager is WPF's weak event manager, so the listener is kept
            // in a field to stay alive as long as this instance.
            CollectionChangedEventManager.AddListener(_models, _modelsChangedListener);
            _onClearAllListener = new WeakEventListener<EventArgs>(OnClearAll);
            // Any notification delivered through this subscription clears the whole list and the
            // selection through OnClearAll.
            WeakPropertyChangedManager<NamedRecord>.Subscribe(_models, _onClearAllListener);
        }

        private void OnClearAll(object sender, EventArgs e)
        {
            WaypointCollectionViewModels.Clear();
            ActiveWaypointSet = null;
        }

        /// <summary>
        /// A collection with no matching item leaves the current selection as it is.
        /// </summary>
        public void SelectWaypointSet(WaypointCollection collection)
        {
            var newActive = WaypointCollectionViewModels.FirstOrDefault(x => x.Model == collection);
            if (newActive != null)
                ActiveWaypointSet = newActive;
        }

        public NotifyingCollection<WaypointsEditorViewModel> WaypointCollectionViewModels { get { return _waypointCollectionViewModels; } }

        public WaypointsEditorViewModel ActiveWaypointSet
        {
            get
            {
                // With nothing chosen, the first item is returned, so the getter gives null only
                // when the list is empty.
                if (_activeWaypointSet == null && WaypointCollectionViewModels.Count > 0)
                    return WaypointCollectionViewModels[0];
                return _activeWaypointSet;
            }
            set
            {
                // The change is raised on every set, even when the value is the same.
                _activeWaypointSet = value;
                OnPropertyChanged("ActiveWaypointSet");
            }
        }

        public ICommand DeleteActiveWaypointSet
        {
            get
            {
                // A new command is built on each get. It can run only while the getter returns a
                // set, which, because of the fallback, means whenever the list has items.
                return new RelayCommand(o =>
                {
                    // The item's model is cast to NamedRecord and sent in a one-item list; if the
                    // deletion removes it from the assets, the listener drops its item.
                    WorkspaceManager.Instance.DeleteAssets(new List<NamedRecord> { (NamedRecord)ActiveWaypointSet?.Model }, true);
                }, ActiveWaypointSetNotNull);
            }
        }

        public UndoRedoManager GlobalUndoManager
        {
            // Created on first use and then kept.
            get { return _undoManager ?? (_undoManager = new UndoRedoManager(null)); }
        }

        public static WaypointCollectionsViewModel Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool PinSize
        {
            get { return _pinSize; }
            set
            {
                _pinSize = value;
                OnPropertyChanged("PinSize");
            }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set
            {
                _showLabels = value;
                OnPropertyChanged("ShowLabels");
            }
        }

        /// <summary>
        /// Waypoints start locked.
        /// </summary>
        private bool _lockWaypoints = true;

        public bool LockWaypoints
        {
            get { return _lockWaypoints; }
            set
            {
                _lockWaypoints = value;
                OnPropertyChanged("LockWaypoints");
                // The button image depends on this flag, so bindings to it are told to refresh as
                // well.
                OnPropertyChanged("LockWaypointsButtonImage");
            }
        }

        public ImageSource LockWaypointsButtonImage
        {
            get { return LockWaypoints ? WaypointsEditorViewModel.LockedImage : WaypointsEditorViewModel.UnlockedImage; }
        }

        #region Commands

        public RelayCommand NewWaypointCollection
        {
            get
            {
                return new RelayCommand(a =>
                {
                    var waypoint = WaypointCollectionCommand.PromptNewWaypointCollection();

                    if (waypoint != null)
                    {
                        // This finds the new item only if the listener has already wrapped the
                        // collection; otherwise it sets null and the getter falls back to the
                        // first item.
                        ActiveWaypointSet = WaypointCollectionViewModels.FirstOrDefault(q => q.Model == waypoint);

                    }
                });
            }
        }

        public RelayCommand ShowAllWaypointLayers
        {
            get
            {
                return new RelayCommand(o =>
                {
                    // Only layers whose Visible value differs are changed, so layers already shown
                    // get no setter call; the hide command below works the same way.
                    foreach (var waypoint in WaypointCollectionViewModels.Where(e => !e.Visible))
                    {
                        waypoint.Visible = true;
                    }
                });
            }
        }

        public RelayCommand HideAllWaypointLayers
        {
            get
            {
                return new RelayCommand(o =>
                {
                    foreach (var waypoint in WaypointCollectionViewModels.Where(e => e.Visible))
                    {
                        waypoint.Visible = false;
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Can-execute check for the delete command; it reads through the getter and so counts the
        /// first-item fallback.
        /// </summary>
        private bool ActiveWaypointSetNotNull(object arg)
        {
            return ActiveWaypointSet != null;
        }
    }
}

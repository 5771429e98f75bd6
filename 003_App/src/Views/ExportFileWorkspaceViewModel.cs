/*
 * Presents one ExportFile as an editable workspace. It mirrors the export's tracks, waypoint
 * collections and user maps as component view models and as layers on a map, and it lists the
 * workspace assets not yet in the export as candidates to add. Two weak listeners keep both sides
 * current: one watches the export's three collections and adds or removes components, and the
 * other watches the workspace's asset collections and adds or removes candidates. Adding and
 * removing go through command objects run against Export, each followed by a full rebuild of the
 * candidates. ProvideMenuItems builds the context menu from the current candidates and components
 * and appends the map provider's own items.
 */
#region Header

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.Models;
using LorroZo.UserControls;

#endregion Header

namespace Views
{
    /// <summary>
    /// For each kind of model it keeps three lists in step: the per-kind model collection that
    /// feeds the map layers, the shared Components list for the UI, and the candidate list of
    /// workspace assets that are not in the export.
    /// </summary>
    public sealed class ExportFileWorkspaceViewModel : ViewModelBase, IExportable
    {
        /// <summary>
        /// The export being edited. Every add, remove, rename and save here acts on it, and changes
        /// to its Tracks, WaypointCollections and UserMaps collections reach Components through
        /// exportCollectionHandler.
        /// </summary>
        public ExportFile Export;

        /// <summary>
        /// Layer set shared by the map provider and the waypoint layer. The constructor registers
        /// track extents under key 50 and user map extents under 60, and gives the waypoint layer
        /// 80.
        /// </summary>
        private AssetCollectionSet extentLayers;

        /// <summary>
        /// The waypoint layer built in the constructor from extentLayers, the provider's selection
        /// manager and waypointModels; dropped pins are routed to it.
        /// </summary>
        private WaypointLayerViewModel waypointManager;

        private ObservableCollection<ComponentViewModel> components;

        /// <summary>
        /// Per-kind model lists handed to the map layers at construction. The Get methods create
        /// each one once, and afterwards it is only cleared or edited, never replaced, so the
        /// layers always see the current contents.
        /// </summary>
        private NotifyingCollection<IDeletable> trackModels;

        private NotifyingCollection<IDeletable> waypointModels;

        private NotifyingCollection<IDeletable> userMapModels;

        /// <summary>
        /// CollectionChangedEventManager holds its listeners only weakly, so this readonly field
        /// keeps the listener alive exactly as long as the view model, while the export's
        /// collections do not keep the view model alive.
        /// </summary>
        private readonly WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs> exportCollectionHandler;

        /// <summary>
        /// Kept in a field for the same reason as exportCollectionHandler, but it listens to the
        /// workspace asset collections instead.
        /// </summary>
        private readonly WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs> workspaceCollectionHandler;

        /// <summary>
        /// Workspace assets of each kind that no component wraps. RefreshCandidates rebuilds them
        /// and workspaceCollectionHandler keeps them current.
        /// </summary>
        private NotifyingCollection<IModelCandidate> candidateWaypointCollections;

        private NotifyingCollection<IModelCandidate> candidateTracks;

        private NotifyingCollection<IModelCandidate> candidateUserMaps;

        private IVisualProvider visualProvider;

        public ExportFileWorkspaceViewModel(ExportFile exportFile)
        {
            Export = exportFile;
            // Mirrors changes in the export's collections into Components and the per-kind model
            // lists. The foreach casts each item to IDeletable, so an item that does not implement
            // it throws InvalidCastException.
            exportCollectionHandler = new WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(delegate (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
            {
                if (args.NewItems != null)
                {
                    foreach (IDeletable item in args.NewItems)
                    {
                        AddComponentModel(item);
                    }
                }
                // For a Replace the new item is added before the old one is removed, so for a
                // moment both appear in Components.
                if (args.OldItems != null)
                {
                    foreach (IDeletable item in args.OldItems)
                    {
                        RemoveComponentModel(item);
                    }
                }
            });
            // One listener serves all three collections; AddComponentModel dispatches by the
            // model's type, not by which collection raised the event.
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(Export.Tracks, exportCollectionHandler);
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(Export.WaypointCollections, exportCollectionHandler);
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(Export.UserMaps, exportCollectionHandler);

            // Keeps the candidate lists in step with the workspace: new assets become candidates
            // unless a component already wraps them, and removed assets drop their candidate.
            workspaceCollectionHandler = new WeakEventListener<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(delegate (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
            {
                if (args.NewItems != null)
                {
                    foreach (IDeletable item in args.NewItems)
                    {
                        AddCandidate(item);
                    }
                }
                if (args.OldItems != null)
                {
                    foreach (IDeletable item in args.OldItems)
                    {
                        RemoveCandidate(item);
                    }
                }
            });
            // Subscribes to the workspace asset collections for tracks, waypoint collections and
            // user maps, the same collections RefreshCandidates enumerates.
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)],

                workspaceCollectionHandler);
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)],

                workspaceCollectionHandler);
            System.Collections.Specialized.CollectionChangedEventManager.AddListener(WorkspaceManager.Instance.WorkspaceAssets[typeof(UserMap)], workspaceCollectionHandler);

            extentLayers = new AssetCollectionSet();

            // The extent sources receive the model collection instances now, while they are still
            // empty. LoadComponents fills these same instances later, which is why the Get methods
            // never replace them.
            ExtentSource2 trackExtents = new ExtentSource2(GetTrackModels(), null, false);

            trackExtents.ExtentProvider = true;

            ExtentSource2 userMapExtents = new ExtentSource2(GetUserMapModels(), null, true);

            userMapExtents.ExtentProvider = true;

            extentLayers.Add(50, trackExtents);
            extentLayers.Add(60, userMapExtents);

            // The map provider draws the layers in extentLayers, so later additions to that set,
            // such as the waypoint layer, are shared with it.
            IVisualProvider mapProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(extentLayers, true, 2, false, null);

            mapProvider.ShowCrop = true;

            // VisualProvider must be assigned before the waypoint layer is built, because that
            // constructor call reads VisualProvider.SelectionManager.
            VisualProvider = mapProvider;

            waypointManager = new WaypointLayerViewModel(extentLayers, 80, VisualProvider.SelectionManager, true, GetWaypointModels());

            VisualProvider.ContextMenuGenerator = new ContextMenuFactory(this, VisualProvider.SelectionManager);

            VisualProvider.SelectionManager.MultiSelectionManager.WaypointViewModelManager = waypointManager;

            // WaypointViewModelManager returns waypointManager, so this subscription depends on
            // the assignment above. Each dropped pin goes to the waypoint layer's
            // OnNewWaypointRequested.
            VisualProvider.GeoPlotterVisualPinDropped += new PinDroppedHandler(WaypointViewModelManager.OnNewWaypointRequested);

            // Registers the two extent sources under their asset types so that multi-selection can
            // find track and map visuals.
            VisualProvider.SelectionManager.MultiSelectionManager.SelectableAssets.Add(typeof(VisualAssetTrackAsset),

        trackExtents);
            VisualProvider.SelectionManager.MultiSelectionManager.SelectableAssets.Add(typeof(VisualAssetMapAsset), userMapExtents);
            // LoadComponents must run before RefreshCandidates. AddCandidate skips any model
            // already in Components, so the opposite order would also list the export's own
            // members as candidates.
            LoadComponents();
            RefreshCandidates();
        }

        /// <summary>
        /// Each read builds a new RelayCommand. It can execute only while Components is non-empty,
        /// checked through CanExecuteWriteFile and CanWriteFile.
        /// </summary>
        public System.Windows.Input.ICommand WriteFileCommand
        {
            get
            {
                return new RelayCommand(delegate (object parameter)
                {
                    WriteFile();
                },

                  CanExecuteWriteFile);
            }
        }

        private void WriteFile()
        {
            // Passes the export, with a null second argument, to ExportService.hul; the Save As
            // menu item makes the same call.
            ExportService.hul(Export, null);
        }

        private bool CanWriteFile()
        {
            return Components.Count > 0;
        }

        public System.Windows.Input.ICommand AddModelCommand
        {
            get
            {
                return new RelayCommand(ExecuteAddModel);
            }
        }

        public System.Windows.Input.ICommand RemoveComponentCommand
        {
            get
            {
                return new RelayCommand(ExecuteRemoveComponent);
            }
        }

        /// <summary>
        /// Picks the remove command by the model's runtime type; a model of none of the three types
        /// runs no command but still rebuilds the candidates. Components is not edited here: if the
        /// command removes the model from Export's collections, exportCollectionHandler removes the
        /// component, and the rebuild then lets the model appear again as a candidate.
        /// </summary>
        public void RemoveComponent(ComponentViewModel component)
        {
            if (component.Model is GPSDepthTrack)
            {
                TrackRemoveCommand trackCommand = new TrackRemoveCommand(Export, component.Model as LorroZo.Models.GPSDepthTrack);

                trackCommand.getExecute().Invoke();
            }
            else if (component.Model is WaypointCollection)
            {
                WaypointRemoveCommand waypointCommand = new WaypointRemoveCommand(Export, component.Model as WaypointCollection);

                waypointCommand.getExecute().Invoke();
            }
            else if (component.Model is UserMap)
            {
                UserMapRemoveCommand userMapCommand = new UserMapRemoveCommand(Export, component.Model as UserMap);

                userMapCommand.getExecute().Invoke();
            }
            RefreshCandidates();
        }

        /// <summary>
        /// Mirrors RemoveComponent: picks the add command by the candidate model's type, then
        /// rebuilds the candidates so the added model leaves the candidate lists once it is a
        /// component.
        /// </summary>
        public void AddModel(IModelCandidate candidate)
        {
            if (candidate.Model is GPSDepthTrack)
            {
                TrackAddCommand trackCommand = new TrackAddCommand(Export, candidate.Model as LorroZo.Models.GPSDepthTrack);

                trackCommand.getExecute().Invoke();
            }
            else if (candidate.Model is WaypointCollection)
            {
                WaypointAddCommand waypointCommand = new WaypointAddCommand(Export, candidate.Model as WaypointCollection);

                waypointCommand.getExecute().Invoke();
            }
            else if (candidate.Model is UserMap)
            {
                UserMapAddCommand userMapCommand = new UserMapAddCommand(Export, candidate.Model as UserMap);

                userMapCommand.getExecute().Invoke();
            }
            RefreshCandidates();
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get
            {
                return waypointManager;
            }
        }

        /// <summary>
        /// Created on first read and never replaced, so bindings to this collection stay valid
        /// while LoadComponents clears and refills it.
        /// </summary>
        public ObservableCollection<ComponentViewModel> Components
        {
            get
            {
                if (components == null)
                {
                    components = new ObservableCollection<ComponentViewModel>();
                }
                return components;
            }
        }

        /// <summary>
        /// Creates the list on first call and returns the same instance every time after; the
        /// extent source and the waypoint layer hold these instances.
        /// </summary>
        private NotifyingCollection<IDeletable> GetTrackModels()
        {
            if (trackModels == null)
            {
                trackModels = new NotifyingCollection<IDeletable>();
            }
            return trackModels;
        }

        private NotifyingCollection<IDeletable> GetWaypointModels()
        {
            if (waypointModels == null)
            {
                waypointModels = new NotifyingCollection<IDeletable>();
            }
            return waypointModels;
        }

        private NotifyingCollection<IDeletable> GetUserMapModels()
        {
            if (userMapModels == null)
            {
                userMapModels = new NotifyingCollection<IDeletable>();
            }
            return userMapModels;
        }

        /// <summary>
        /// Rebuilds Components and the per-kind lists from the export, clearing them first so a
        /// repeat call does not duplicate entries. Example: an export with 2 tracks, 1 waypoint
        /// collection and 0 user maps gives 3 components, 2 entries in trackModels and 1 in
        /// waypointModels.
        /// </summary>
        private void LoadComponents()
        {
            Components.Clear();

            GetTrackModels().Clear();

            GetWaypointModels().Clear();

            GetUserMapModels().Clear();

            // Each foreach casts its elements to the stated model type, and an element of another
            // type throws InvalidCastException.
            foreach (GPSDepthTrack track in Export.Tracks)
            {
                AddComponentModel(track);
            }
            foreach (LorroZo.Models.WaypointCollection waypoints in Export.WaypointCollections)
            {
                AddComponentModel(waypoints);
            }
            foreach (LorroZo.Models.UserMap userMap in Export.UserMaps)
            {
                AddComponentModel(userMap);
            }
        }

        /// <summary>
        /// Candidate lists are created on first read and only cleared and refilled afterwards, so
        /// menus and bindings read the same instances.
        /// </summary>
        public NotifyingCollection<IModelCandidate> CandidateWaypointCollections
        {
            get
            {
                if (candidateWaypointCollections == null)
                {
                    candidateWaypointCollections = new NotifyingCollection<IModelCandidate>();
                }
                return candidateWaypointCollections;
            }
        }

        public NotifyingCollection<IModelCandidate> CandidateTracks
        {
            get
            {
                if (candidateTracks == null)
                {
                    candidateTracks = new NotifyingCollection<IModelCandidate>();
                }
                return candidateTracks;
            }
        }

        public NotifyingCollection<IModelCandidate> CandidateUserMaps
        {
            get
            {
                if (candidateUserMaps == null)
                {
                    candidateUserMaps = new NotifyingCollection<IModelCandidate>();
                }
                return candidateUserMaps;
            }
        }

        /// <summary>
        /// Adds a candidate only for a model that no component wraps, compared by reference; models
        /// of other types are ignored. Example: workspace tracks A, B and C with B in the export
        /// give track candidates A and C.
        /// </summary>
        private void AddCandidate(IDeletable model)
        {
            if (Components.FirstOrDefault(component => component.Model == model) == null)
            {
                if (model is GPSDepthTrack)
                {
                    CandidateTracks.Add(new TrackCandidate(this, model as GPSDepthTrack));
                }
                else if (model is WaypointCollection)
                {
                    CandidateWaypointCollections.Add(new WaypointCandidate(this, model as WaypointCollection));
                }
                else if (model is UserMap)
                {
                    CandidateUserMaps.Add(new UserMapCandidate(this, model as UserMap));
                }
            }
        }

        /// <summary>
        /// Removes the first candidate that wraps this exact model, if there is one; a model with
        /// no candidate changes nothing.
        /// </summary>
        private void RemoveCandidate(IDeletable model)
        {
            if (model is GPSDepthTrack)
            {
                IModelCandidate trackCandidate = CandidateTracks.FirstOrDefault(candidate => candidate.Model == model);

                if (trackCandidate != null)
                {
                    CandidateTracks.Remove(trackCandidate);

                    return;
                }
            }
            else if (model is WaypointCollection)
            {
                IModelCandidate waypointCandidate = CandidateWaypointCollections.FirstOrDefault(candidate => candidate.Model == model);

                if (waypointCandidate != null)
                {
                    CandidateWaypointCollections.Remove(waypointCandidate);

                    return;
                }
            }
            else if (model is UserMap)
            {
                IModelCandidate userMapCandidate = CandidateUserMaps.FirstOrDefault(candidate => candidate.Model == model);

                if (userMapCandidate != null)
                {
                    CandidateUserMaps.Remove(userMapCandidate);
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds all three candidate lists from the workspace assets, so they reflect
        /// the components present at the time of the call.
        /// </summary>
        private void RefreshCandidates()
        {
            CandidateWaypointCollections.Clear();
            CandidateTracks.Clear();
            CandidateUserMaps.Clear();

            foreach (IDeletable track in WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)])
            {
                AddCandidate(track);
            }
            foreach (IDeletable waypoints in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
            {
                AddCandidate(waypoints);
            }
            foreach (IDeletable userMap in WorkspaceManager.Instance.WorkspaceAssets[typeof(UserMap)])
            {
                AddCandidate(userMap);
            }
        }

        /// <summary>
        /// Adds the model both to the per-kind list that feeds the map layers and to Components.
        /// The method itself does not check whether the model is already present.
        /// </summary>
        private void AddComponentModel(IDeletable model)
        {
            if (model is GPSDepthTrack)
            {
                GetTrackModels().Add(model as GPSDepthTrack);

                Components.Add(new TrackComponent(this, model as GPSDepthTrack));
            }
            else if (model is WaypointCollection)
            {
                GetWaypointModels().Add(model as WaypointCollection);

                Components.Add(new WaypointComponent(this, model as WaypointCollection));
            }
            else if (model is UserMap)
            {
                GetUserMapModels().Add(model as UserMap);

                Components.Add(new UserMapComponent(this, model as UserMap));
            }
        }

        /// <summary>
        /// Finds the component by reference and removes the first match, if any, then removes the
        /// model from its per-kind list; a model that is not present leaves both unchanged.
        /// </summary>
        private void RemoveComponentModel(IDeletable model)
        {
            ComponentViewModel component = Components.FirstOrDefault(item => item.Model == model);

            if (component != null)
            {
                Components.Remove(component);
            }
            if (model is GPSDepthTrack)
            {
                GetTrackModels().Remove(model);
            }
            else if (model is WaypointCollection)
            {
                GetWaypointModels().Remove(model);
            }
            else if (model is UserMap)
            {
                GetUserMapModels().Remove(model);
            }
        }

        public IVisualProvider VisualProvider
        {
            get
            {
                return visualProvider;
            }
            set
            {
                visualProvider = value;
            }
        }

        /// <summary>
        /// Reads the name from the export; the setter renames the export through a command.
        /// </summary>
        public override string Name
        {
            get
            {
                return Export.Name;
            }

            set
            {
                // The rename runs as a RenameModelCommand on the export, then PropertyChanged is
                // raised so that bindings read Export.Name again.
                RenameModelCommand renameCommand = new RenameModelCommand(Export, value);

                renameCommand.getExecute().Invoke();

                OnPropertyChanged("Name");
            }
        }

        public override string ImageSource
        {
            get
            {
                return "/Resources/agt_desktop.png";
            }
        }

        /// <summary>
        /// Builds a fresh menu on each call from the current candidate and component lists. It
        /// holds an Add/Import submenu with one entry per candidate track, map and waypoint
        /// collection, a Remove submenu with one entry per component, Save As and Save, and, after
        /// a separator, the visual provider's own items. The contextMenu argument is not used.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems(ContextMenu contextMenu)
        {
            List<object> menuItems = new List<object>();

            MenuItem addMenu = new MenuItem { Header = "Add/Import" };

            addMenu.Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/LorroZo;component/Resources/document-import.png", UriKind.Relative)),

                Height = 16,
                Width = 16
            };

            MenuItem tracksMenu = new MenuItem { Header = "Tracks" };

            tracksMenu.Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtTrack.png", UriKind.Relative)),

                Height = 16,
                Width = 16
            };

            // A submenu is disabled when its candidate list is empty, but its header is still
            // shown.
            tracksMenu.IsEnabled = CandidateTracks.Count > 0;

            foreach (IModelCandidate track in CandidateTracks)
            {
                // Each entry's command captures its own candidate, because a foreach variable is
                // fresh on each iteration, and passes it to AddModel.
                tracksMenu.Items.Add(new MenuItem
                {
                    Header = track.Model.Name,

                    Command = new RelayCommand(parameter => AddModel(track)),

                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtTrack.png", UriKind.Relative)),

                        Height = 16,
                        Width = 16
                    }
                });
            }
            addMenu.Items.Add(tracksMenu);

            MenuItem mapMenu = new MenuItem { Header = "Map" };

            mapMenu.Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtMap.png", UriKind.Relative)),

                Height = 16,
                Width = 16
            };

            mapMenu.IsEnabled = CandidateUserMaps.Count > 0;

            foreach (IModelCandidate userMap in CandidateUserMaps)
            {
                mapMenu.Items.Add(new MenuItem
                {
                    Header = userMap.Model.Name,

                    Command = new RelayCommand(parameter => AddModel(userMap)),

                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtMap.png", UriKind.Relative)),

                        Height = 16,
                        Width = 16
                    }
                });
            }
            addMenu.Items.Add(mapMenu);

            MenuItem waypointsMenu = new MenuItem { Header = "Waypoints" };

            waypointsMenu.Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtWaypoint.png", UriKind.Relative)),

                Height = 16,
                Width = 16
            };

            waypointsMenu.IsEnabled = CandidateWaypointCollections.Count > 0;

            foreach (IModelCandidate waypoints in CandidateWaypointCollections)
            {
                waypointsMenu.Items.Add(new MenuItem
                {
                    Header = waypoints.Model.Name,

                    Command = new RelayCommand(parameter => AddModel(waypoints)),

                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtWaypoint.png", UriKind.Relative)),

                        Height = 16,
                        Width = 16
                    }
                });
            }
            addMenu.Items.Add(waypointsMenu);

            menuItems.Add(addMenu);

            MenuItem removeMenu = new MenuItem { Header = "Remove" };

            removeMenu.Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/node_delete.png", UriKind.Relative)),

                Height = 16,
                Width = 16
            };

            // Reads the field directly; it is already non-null because LoadComponents in the
            // constructor created it through Components.
            removeMenu.IsEnabled = components.Count > 0;

            foreach (ComponentViewModel component in components)
            {
                System.Windows.Media.Imaging.BitmapImage icon = null;

                // The icon is chosen by model type. AddComponentModel creates components only for
                // these three types, so the exception fires only if other code adds another kind
                // of component to Components.
                if (component.Model is GPSDepthTrack)
                {
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtTrack.png", UriKind.Relative));
                }
                else if (component.Model is UserMap)
                {
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtMap.png", UriKind.Relative));
                }
                else if (component.Model is WaypointCollection)
                {
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/AgtWaypoint.png", UriKind.Relative));
                }
                else
                {
                    throw new Exception("Type not recognized");
                }
                // Each Remove entry captures its component and calls RemoveComponent with it.
                removeMenu.Items.Add(new MenuItem
                {
                    Header = component.Model.Name,

                    Command = new RelayCommand(parameter => RemoveComponent(component)),

                    Icon = new Image
                    {
                        Source = icon,

                        Height = 16,
                        Width = 16
                    }
                });
            }
            menuItems.Add(removeMenu);

            menuItems.Add(new Separator());

            menuItems.Add(new MenuItem
            {
                Header = "Save As",

                Command = new RelayCommand(delegate (object parameter)
                {
                    // Same call as WriteFile, offered here without the non-empty check that
                    // WriteFileCommand applies.
                    ExportService.hul(Export, null);
                }),

                Icon = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/disk.png", UriKind.Relative)),

                    Height = 16,
                    Width = 16
                }
            });
            menuItems.Add(new MenuItem
            {
                Header = "Save",

                Command = new RelayCommand(delegate (object parameter)
                {
                    // Passes the export, alone in a list, to WorkspaceManager.Instance.gen with
                    // true; unlike Save As, it does not go through ExportService.
                    WorkspaceManager.Instance.gen(new List<IDeletable> { Export }, true);
                }),

                Icon = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/save_yellow.png", UriKind.Relative)),

                    Height = 16,
                    Width = 16
                }
            });
            menuItems.Add(new Separator());
            // The map provider's items always come last, after the second separator.
            foreach (object item in VisualProvider.ProvideMenuItems())
            {
                menuItems.Add(item);
            }
            return menuItems;
        }

        /// <summary>
        /// Adapter from the command's parameterised signature to CanWriteFile; the parameter is
        /// ignored.
        /// </summary>
        private bool CanExecuteWriteFile(object parameter)
        {
            return CanWriteFile();
        }

        private void ExecuteAddModel(object parameter)
        {
            // The as cast yields null for a parameter of any other type, and that null is passed
            // on to AddModel unchanged.
            AddModel(parameter as IModelCandidate);
        }

        private void ExecuteRemoveComponent(object parameter)
        {
            // Same pattern as ExecuteAddModel, casting the parameter to ComponentViewModel for
            // RemoveComponent.
            RemoveComponent(parameter as ComponentViewModel);
        }
    }
}

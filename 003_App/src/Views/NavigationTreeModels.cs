/*
 * Builds eight root nodes of a navigation tree, one for each model type passed to
 * TreeNodeViewModel: Project, GPSDepthTrack, WaypointCollection, BackgroundImage, TideStation,
 * ExportFile, UserMap and SidescanMosaic. The constructor gives each node a header and an image
 * path looked up from ResourceStrings. Every node except the track node also gets a new-asset
 * command from TrackCommands and a tooltip. The static Instance holds one shared tree. The nodes
 * are exposed through properties that anyone can read but only code in the same assembly can
 * replace.
 */
namespace Views {
    using LorroZo.Models;
    using LorroZo.Models.Mosaic;
    using System.Windows;
    using System.Windows.Controls;

    public sealed class NavigationTreeModels : TreeViewModelBase {
        
        private TreeNodeViewModel projectsTreeViewModel;
        
        private TreeNodeViewModel tracksTreeViewModel;
        
        private TreeNodeViewModel waypointsTreeViewModel;
        
        private TreeNodeViewModel imagesTreeViewModel;
        
        private TreeNodeViewModel tideStationsTreeViewModel;
        
        private TreeNodeViewModel exportFilesTreeViewModel;
        
        private TreeNodeViewModel userMapsTreeViewModel;
        
        private TreeNodeViewModel mosaicsTreeViewModel;
        
        /// <summary>
        /// The constructor is public alongside the static Instance, so callers can build separate
        /// trees; each call creates fresh nodes and calls every TrackCommands factory again.
        /// </summary>
        public NavigationTreeModels() {
            // Each node is filled in through a local variable and only then stored, so its
            // property never exposes a half-configured node; Header, ImageSource and tooltips come
            // from ResourceStrings codes rather than literal text.
            TreeNodeViewModel projectsNode = new TreeNodeViewModel(typeof(Project));
            projectsNode.Header = ResourceStrings.Lookup(-904262738);
            projectsNode.ImageSource = ResourceStrings.Lookup(-904158771);
            // The node keeps the object this call returns at construction time; later changes
            // inside TrackCommands do not reach a tree that is already built.
            projectsNode.NewAssetCommand = TrackCommands.GetSaveTrackCommand();
            projectsNode.NewAssetToolTip = ResourceStrings.Lookup(-904262727);
            this.ProjectsTreeViewModel = projectsNode;
            TreeNodeViewModel tracksNode = new TreeNodeViewModel(typeof(GPSDepthTrack));
            tracksNode.Header = ResourceStrings.Lookup(-904147239);
            tracksNode.ImageSource = ResourceStrings.Lookup(-904178558);
            // Tracks are the one node with no NewAssetCommand or tooltip; instead the new-asset
            // button is collapsed, which in WPF also removes it from layout.
            tracksNode.ShowNewAssetButton = Visibility.Collapsed;
            this.TracksTreeViewModel = tracksNode;
            TreeNodeViewModel waypointsNode = new TreeNodeViewModel(typeof(WaypointCollection));
            waypointsNode.Header = ResourceStrings.Lookup(-904171195);
            waypointsNode.ImageSource = ResourceStrings.Lookup(-904147069);
            waypointsNode.NewAssetCommand = TrackCommands.ShowPropertiesCommand();
            waypointsNode.NewAssetToolTip = ResourceStrings.Lookup(-904262778);
            this.WaypointsTreeViewModel = waypointsNode;
            TreeNodeViewModel imagesNode = new TreeNodeViewModel(typeof(BackgroundImage));
            imagesNode.Header = ResourceStrings.Lookup(-904263972);
            imagesNode.ImageSource = ResourceStrings.Lookup(-904159197);
            // Here ExportTrackCommand is read as a member, not invoked as a factory method like
            // the other commands.
            imagesNode.NewAssetCommand = TrackCommands.ExportTrackCommand;
            imagesNode.NewAssetToolTip = ResourceStrings.Lookup(-904262661);
            this.ImagesTreeViewModel = imagesNode;
            TreeNodeViewModel tideStationsNode = new TreeNodeViewModel(typeof(TideStation));
            tideStationsNode.Header = ResourceStrings.Lookup(-904262718);
            tideStationsNode.ImageSource = ResourceStrings.Lookup(-904252111);
            tideStationsNode.NewAssetCommand = TrackCommands.ToggleVisibilityCommand();
            tideStationsNode.NewAssetToolTip = ResourceStrings.Lookup(-904262690);
            this.TideStationsTreeViewModel = tideStationsNode;
            TreeNodeViewModel exportFilesNode = new TreeNodeViewModel(typeof(ExportFile));
            exportFilesNode.Header = ResourceStrings.Lookup(-904262856);
            exportFilesNode.ImageSource = ResourceStrings.Lookup(-904144210);
            exportFilesNode.NewAssetCommand = TrackCommands.ReloadCommand();
            exportFilesNode.NewAssetToolTip = ResourceStrings.Lookup(-904262904);
            this.ExportFilesTreeViewModel = exportFilesNode;
            TreeNodeViewModel userMapsNode = new TreeNodeViewModel(typeof(UserMap));
            userMapsNode.Header = ResourceStrings.Lookup(-904262890);
            userMapsNode.ImageSource = ResourceStrings.Lookup(-904158840);
            userMapsNode.NewAssetCommand = TrackCommands.CopyTrackCommand();
            userMapsNode.NewAssetToolTip = ResourceStrings.Lookup(-904262803);
            this.UserMapsTreeViewModel = userMapsNode;
            TreeNodeViewModel mosaicsNode = new TreeNodeViewModel(typeof(SidescanMosaic));
            mosaicsNode.Header = ResourceStrings.Lookup(-904262837);
            mosaicsNode.ImageSource = ResourceStrings.Lookup(-904257324);
            mosaicsNode.NewAssetCommand = TrackCommands.PasteTrackCommand();
            mosaicsNode.NewAssetToolTip = ResourceStrings.Lookup(-904262830);
            this.MosaicsTreeViewModel = mosaicsNode;
        }
        
        /// <summary>
        /// This runs during type initialization, no later than the first access to Instance; an
        /// exception from ResourceStrings or TrackCommands then surfaces as a
        /// TypeInitializationException and leaves the class unusable.
        /// </summary>
        public static NavigationTreeModels Instance = new NavigationTreeModels();
        
        /// <summary>
        /// The setter only stores the field and raises no change notification, so a binding that
        /// already shows the old node keeps showing it after an internal reassignment.
        /// </summary>
        public TreeNodeViewModel ProjectsTreeViewModel {
            get {
                return this.projectsTreeViewModel;
            }
            internal set {
                this.projectsTreeViewModel = value;
            }
        }
        
        public TreeNodeViewModel TracksTreeViewModel {
            get {
                return this.tracksTreeViewModel;
            }
            internal set {
                this.tracksTreeViewModel = value;
            }
        }
        
        public TreeNodeViewModel WaypointsTreeViewModel {
            get {
                return this.waypointsTreeViewModel;
            }
            internal set {
                this.waypointsTreeViewModel = value;
            }
        }
        
        public TreeNodeViewModel ImagesTreeViewModel {
            get {
                return this.imagesTreeViewModel;
            }
            internal set {
                this.imagesTreeViewModel = value;
            }
        }

        public TreeNodeViewModel TideStationsTreeViewModel
        {
            get
            {
                return this.tideStationsTreeViewModel;
            }
            internal set
            {
                this.tideStationsTreeViewModel = value;
            }
        }
        
        public TreeNodeViewModel ExportFilesTreeViewModel {
            get {
                return this.exportFilesTreeViewModel;
            }
            internal set {
                this.exportFilesTreeViewModel = value;
            }
        }
        
        public TreeNodeViewModel UserMapsTreeViewModel {
            get {
                return this.userMapsTreeViewModel;
            }
            internal set {
                this.userMapsTreeViewModel = value;
            }
        }
        
        /// <summary>
        /// This follows the same pattern as the other node properties: public read, assembly-only
        /// write and no validation, so code inside the assembly can assign null.
        /// </summary>
        public TreeNodeViewModel MosaicsTreeViewModel {
            get {
                return this.mosaicsTreeViewModel;
            }
            internal set {
                this.mosaicsTreeViewModel = value;
            }
        }
    }
}

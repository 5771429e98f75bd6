/*
 * Builds one shared set of five asset tree root nodes: projects, GPS/depth tracks, waypoint
 * collections, background images and sidescan mosaics. Each node is keyed by the model type it
 * lists and carries its header text, icon resource path, and the command and tooltips of its
 * new-asset button. The constructor is private, so the static Instance field is the only place the
 * nodes are created. The get-only properties keep each node fixed for the life of the application.
 */
using System.Linq;
using System.Windows;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace App.Commands {
    /// <summary>
    /// The static list of all project asset view models
    /// </summary>
    public sealed class AssetTreeRegistry : ViewModelBase {

        #region Constructor

        /// <summary>
        /// Runs once, when the static Instance field is initialised; every property is assigned
        /// here because get-only auto-properties can be set nowhere else.
        /// </summary>
        private AssetTreeRegistry() {
            // Built through a local variable and then stored, which gives the same result as the
            // direct assignments used for the other nodes.
            AssetTreeNode model = new AssetTreeNode(typeof(Project)) {
                Header = "Projects",
                ImageSource =  @"/DataSetResources;component/Images/EmblemDocuments.png",
                NewAssetCommand = AppCommands.CopyCommand,
                NewAssetToolTip = @"New Project",
                NewAssetToolTipBody = @"Create a new project"
            };
            ProjectsTreeViewModel = model;
            // The tracks node sets no command and collapses its new-asset button.
            TracksTreeViewModel = new AssetTreeNode (typeof (GPSDepthTrack)) {
                Header = "GPS/Depth Tracks",
                ImageSource = @"/DataSetResources;component/Images/SidescanTrackIcon.png",
                ShowNewAssetButton = Visibility.Collapsed
            };
            WaypointsTreeViewModel = new AssetTreeNode (typeof (WaypointCollection)) {
                Header = "Waypoints",
                ImageSource = @"/DataSetResources;component/Images/WaypointIcon.png",
                NewAssetCommand = AppCommands.RenameCommand,
                NewAssetToolTip = @"New Waypoint Collection",
                NewAssetToolTipBody = @"Create an empty waypoint collection to input waypoints"
            };
            ImagesTreeViewModel = new AssetTreeNode(typeof(BackgroundImage)) {
                Header = "Background Images",
                ImageSource = @"/DataSetResources;component/Images/EmblemPhotos.png",
                NewAssetCommand = AppCommands.PasteCommand,
                NewAssetToolTip = @"New Background Image",
                NewAssetToolTipBody = @"Add an image from file"
            };
            MosaicsTreeViewModel = new AssetTreeNode (typeof (LorroZo.Models.Mosaic.SidescanMosaic)) {
                Header = "Mosaics",
                ImageSource = @"/DataSetResources;component/Images/MosaicIcon.png",
                NewAssetCommand = AppCommands.NewSidescanMosaicCommand,
                NewAssetToolTip = @"New Mosaic",
                NewAssetToolTipBody = @"Create a new mosaic"
            };
        }

        /// <summary>
        /// Static initialiser to avoid null
        /// </summary>
        public static AssetTreeRegistry Instance = new AssetTreeRegistry ();
        #endregion

        #region Properties

        /// <summary>
        /// Returns the projects tree view model.
        /// </summary>
        public AssetTreeNode ProjectsTreeViewModel { get; }

        /// <summary>
        /// Returns the sonar tracks tree view model.
        /// </summary>
        public AssetTreeNode TracksTreeViewModel { get; }

        /// <summary>
        /// Returns the waypoint tree view model.
        /// </summary>
        public AssetTreeNode WaypointsTreeViewModel { get; }

        /// <summary>
        /// Returns the Images tree view model.
        /// </summary>
        public AssetTreeNode ImagesTreeViewModel { get; }

        /// <summary>
        /// Returns the mosaics view model
        /// </summary>
        public AssetTreeNode MosaicsTreeViewModel { get; }

        #endregion

    }

}

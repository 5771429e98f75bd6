/*
 * Holds one FolderBrowserModel for each asset type: projects, depth tracks, waypoint collections,
 * background images and sidescan mosaics. Each model is set up with a header and image key, and
 * all but the tracks model also get a command and tooltip keys for creating a new asset of that
 * type. A shared static Instance is built when the type is initialized. The public constructor
 * builds a fresh, independent set of five models each time it is called.
 */
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using Visibility = System.Windows.Visibility;

namespace Views
{ 
    public sealed class TreeViewModels : ViewModelBase2
    {
        /// <summary>
        /// The static initializer creates this instance once, so every caller reading Instance gets
        /// the same five tree models.
        /// </summary>
        public static TreeViewModels Instance { get; } = new TreeViewModels();

        public FolderBrowserModel ProjectsTreeViewModel { get; }
        public FolderBrowserModel TracksTreeViewModel { get; }
        public FolderBrowserModel WaypointsTreeViewModel { get; }
        public FolderBrowserModel ImagesTreeViewModel { get; }
        public FolderBrowserModel MosaicsTreeViewModel { get; }


        public TreeViewModels()
        {
            // Initialize each TreeViewModel with specific parameters and commands
            ProjectsTreeViewModel = new FolderBrowserModel(typeof(Project))
            {
                Header = "AssetSelectionDialog_Projects",
                ImageSource = "AssetSelectionDialog_base_map",
                NewAssetCommand = MenuCommands.OpenProjectCommand,
                NewAssetToolTip = "AssetSelectionDialog_ProjectsHint",
                NewAssetToolTipBody = "AssetSelectionDialog_ProjectsHint",
            };

            // Tracks get no new-asset command or tooltip; their new-asset button is collapsed
            // instead.
            TracksTreeViewModel = new FolderBrowserModel(typeof(GPSDepthTrack))
            {
                Header = "AssetSelectionDialog_Tracks",
                ImageSource = "AssetSelectionDialog_dock",
                ShowNewAssetButton = Visibility.Collapsed
            };

            WaypointsTreeViewModel = new FolderBrowserModel(typeof(WaypointCollection))
            {
                Header = "AssetSelectionDialog_Waypoints",
                ImageSource = "AssetSelectionDialog_monitoring-tower",
                NewAssetCommand = MenuCommands.WaypointCollectionCommand,
                NewAssetToolTip = "AssetSelectionDialog_WaypointsHint",
                NewAssetToolTipBody = "AssetSelectionDialog_WaypointsHintBody",
            };

            ImagesTreeViewModel = new FolderBrowserModel(typeof(BackgroundImage))
            {
                Header = "AssetSelectionDialog_Images",
                ImageSource = "AssetSelectionDialog_base_map",
                NewAssetCommand = MenuCommands.OpenBackgroundImageCommand,
                NewAssetToolTip = "AssetSelectionDialog_ImagesHintHeader",
                NewAssetToolTipBody = "AssetSelectionDialog_ImagesHint",
            };

            // As with projects, waypoints and images, the mosaic tree's new-asset button runs the
            // matching MenuCommands entry.
            MosaicsTreeViewModel = new FolderBrowserModel(typeof(SidescanMosaic))
            {
                Header = "AssetSelectionDialog_Mosaics",
                ImageSource = "AssetSelectionDialog_maps-1",
                NewAssetCommand = MenuCommands.NewMosaicCommand,
                NewAssetToolTip = "AssetSelectionDialog_MosaicsHintHeader",
                NewAssetToolTipBody = "AssetSelectionDialog_MosaicsHint",
            };

        }
    }
}

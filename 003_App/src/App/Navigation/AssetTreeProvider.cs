/*
 * Builds the root nodes of an asset navigation tree, one node for each of five asset types:
 * projects, tracks, waypoints, images and mosaics. The constructor sets up each node once with its
 * header text and icon file. For all but tracks, it also sets the command and tooltips behind the
 * node's new-asset button. A shared instance is kept in a static field, and the get-only
 * properties always return the node objects built here.
 */
using LorroZo.Models;
using LorroZo.Commands;
using LorroZo.Helpers;

using LorroZo;
using LorroZo.Models.Mosaic;
using LorroZo.Enums;

namespace App.Navigation
{
    public sealed class AssetTreeProvider : TreeViewModelBase
    {
        public AssetTreeProvider()
        {
            ProjectsTreeViewModel = new TreeNodeViewModel(typeof(Project))
            {
                Header = UI.Project,
                ImageSource = "Folder.png",
                NewAssetCommand = NewAssetCommands.AddProjectCommand,
                NewAssetToolTip = UI.CrPrMa,
                NewAssetToolTipBody = UI.ThToNr
            };

            // Tracks set no new-asset command or tooltips and collapse the new-asset button
            // instead.
            TracksTreeViewModel = new TreeNodeViewModel(typeof(GPSDepthTrack))
            {
                Header = UI.Track,
                ImageSource = "13feet.png",
                ShowNewAssetButton = System.Windows.Visibility.Collapsed
            };

            WaypointsTreeViewModel = new TreeNodeViewModel(typeof(WaypointCollection))
            {
                Header = UI.Waypoint,
                ImageSource = "target.png",
                NewAssetCommand = NewAssetCommands.AddWaypointCommand,
                NewAssetToolTip = UI.NeWa,
                NewAssetToolTipBody = UI.Mark
            };

            ImagesTreeViewModel = new TreeNodeViewModel(typeof(BackgroundImage))
            {
                Header = UI.Image,
                ImageSource = "Chip.png",
                NewAssetCommand = NewAssetCommands.AddImageCommand,
                NewAssetToolTip = UI.NewIm,
                NewAssetToolTipBody = UI.Selecti

            };

            MosaicsTreeViewModel = new TreeNodeViewModel(typeof(SidescanMosaic))
            {
                Header = UI.Mosaic,
                ImageSource = "Mosaic.png",
                NewAssetCommand = NewAssetCommands.AddSidescanMosaicCommand,
                NewAssetToolTip = UI.PreSMos,
                NewAssetToolTipBody = UI.CreaNSM
            };

        }

        /// <summary>
        /// Created once by the static initializer; the constructor stays public, so other instances
        /// with their own separate nodes can still be made.
        /// </summary>
        public static AssetTreeProvider Instance = new AssetTreeProvider();

        public TreeNodeViewModel ProjectsTreeViewModel { get; }

        public TreeNodeViewModel TracksTreeViewModel { get; }
        public TreeNodeViewModel WaypointsTreeViewModel { get; }
        public TreeNodeViewModel ImagesTreeViewModel { get; }
        public TreeNodeViewModel MosaicsTreeViewModel { get; }
    }
}

/*
 * Defines the five tree collections shown for projects, tracks, features (waypoint collections),
 * background images and mosaics. Each tree is keyed by the model type given to its constructor.
 * Each one sets a header and an icon path, and all but the tracks tree set a new-asset command and
 * its tooltips. The collections are created once per ViewResolver and exposed through read-only
 * properties.
 */
using LorroZo.Models;
using LorroZo.Models.Mosaic;

namespace AssetViews
{
    public sealed class ViewResolver : ViewModelProp
    {
        /// <summary>
        /// Shared instance, created when the type is first used. The field is not readonly and the
        /// constructor is public, so other instances can exist alongside it.
        /// </summary>
        public static ViewResolver Instance = new ViewResolver();

        private readonly TreeCollectionViewModel _projectsTreeViewModel;
        private readonly TreeCollectionViewModel _tracksTreeViewModel;
        private readonly TreeCollectionViewModel _waypointsTreeViewModel;
        private readonly TreeCollectionViewModel _imagesTreeViewModel;
        private readonly TreeCollectionViewModel _mosaicsTreeViewModel;

        public ViewResolver()
        {
            _projectsTreeViewModel = new TreeCollectionViewModel(typeof(Project))
            {
                Header = "Projects",
                ImageSource = @"Resources/Icons/navigation_line_up.png",
                NewAssetCommand = RelayCommands.OpenNewProjectTab,
                NewAssetToolTip = "New Project",
                NewAssetToolTipBody = "Create New Project and open it"
            };

            // The tracks tree sets no NewAssetCommand and collapses its new-asset button, so it
            // offers no way to create a track from this header.
            _tracksTreeViewModel = new TreeCollectionViewModel(typeof(GPSDepthTrack))
            {
                Header = "Tracks",
                ImageSource = @"Resources/Icons/bank_line.png",
                ShowNewAssetButton = System.Windows.Visibility.Collapsed
            };

            // This tree shows WaypointCollection assets, although its header reads "Features".
            _waypointsTreeViewModel = new TreeCollectionViewModel(typeof(WaypointCollection))
            {
                Header = "Features",
                ImageSource = @"Resources/Icons/pushpin_line.png",
                NewAssetCommand = RelayCommands.OpenNewWaypointCollectionTab,
                NewAssetToolTip = "Create Waypoint",
                NewAssetToolTipBody = "Create New Empty Collection Of Waypoints"
            };

            // Each icon path is a relative string that is resolved wherever ImageSource is
            // consumed.
            _imagesTreeViewModel = new TreeCollectionViewModel(typeof(BackgroundImage))
            {
                Header = "Background Images",
                ImageSource = @"Resources/Icons/image_line.png",
                NewAssetCommand = RelayCommands.OpenNewBackgroundImageTab,
                NewAssetToolTip="Background Image",
                NewAssetToolTipBody="Load An Image onto a canvas."
            };

            _mosaicsTreeViewModel = new TreeCollectionViewModel(typeof(SidescanMosaic))
            {
                Header = "Mosaics",
                ImageSource = @"Resources/Icons/roadmap_line.png",
                NewAssetCommand = RelayCommands.OpenNewMosaicTab,
                NewAssetToolTip= "Mosaic",
                NewAssetToolTipBody= "Create new sidescan sonar or GeoTiff mosaic"
            };
        }

        /// <summary>
        /// The properties return the instances created in the constructor; the fields are readonly,
        /// so a bound view always sees the same tree.
        /// </summary>
        public TreeCollectionViewModel ProjectsTreeViewModel => _projectsTreeViewModel;

        public TreeCollectionViewModel TracksTreeViewModel => _tracksTreeViewModel;

        public TreeCollectionViewModel WaypointsTreeViewModel => _waypointsTreeViewModel;

        public TreeCollectionViewModel ImagesTreeViewModel => _imagesTreeViewModel;

        public TreeCollectionViewModel MosaicsTreeViewModel => _mosaicsTreeViewModel;
    }
}

/*
 * Provides a waypoint asset tab whose new items are sonar notes stamped with the local time, with
 * a fixed header image and text.
 */
using LorroZo.Models;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Views
{
    public sealed class WaypointExportTab : WaypointAssetViewModel
    {
        public WaypointExportTab(Waypoint wp, NotifyingCollection<AssetBase> assets) : base(wp, assets) { }

        protected override void CreateNewAsset()
        {
            var newVm = new SonarNote { Time = DateTime.Now };
            // The note is added to the base class's asset collection before it is selected, so the
            // selection points at an item already in the list.
            assets.Add(newVm);
            SelectedAsset = newVm;
        }

        /// <summary>
        /// Each read builds a new BitmapImage from the pack URI; this property does not cache it.
        /// </summary>
        public ImageSource TabHeaderImageSource => new BitmapImage(new Uri("pack://application:,,,/Assets/PointsYellow.png"));

        public string TabHeaderText => "P600";
    }
}

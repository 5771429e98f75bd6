using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;

namespace AssetViews
{
    public sealed class WaypointTab : MarkerViewModel
    {
        public WaypointTab(Waypoint waypoint, AssetCollection<WaypointAsset> parentCollection) : base(waypoint, parentCollection)
        {
        }

        protected override void AddAsset()
        {
            // New markers take the current local time, and the new marker becomes the selected
            // asset so it can be edited right after it is added.
            var newCarbonMarker = new CarbonMarker { Time = DateTime.Now };
            AssetCollection.Add(newCarbonMarker);
            SelectedAsset = newCarbonMarker;
        }

        /// <summary>
        /// A new BitmapImage is built on every read of this property. The Uri is a bare file name,
        /// which is passed to the Uri constructor as a relative Uri.
        /// </summary>
        public ImageSource TabHeaderImageSource => new BitmapImage(new Uri(nameof(CarbonMarker) + ".png", UriKind.Relative));

        public string TabHeaderText => "CarbonMarkers";
    }
}

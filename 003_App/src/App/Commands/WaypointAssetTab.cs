/*
 * Backs a waypoint tab listing history entries: the base class holds the waypoint and its asset
 * collection, and this class supplies new-entry creation and the tab header's image and text.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class WaypointAssetTab : TabViewModelBase
    {
        public WaypointAssetTab(Waypoint waypoint, ObservableAssets<AssetBase> dataAssets) : base(waypoint, dataAssets)
        {
        }

        protected override void AddNewAsset()
        {
            // Stamped with local time rather than UTC.
            var newHistoryEntry = new HistoryEntry
            {
                Time = DateTime.Now
            };
            Assets.Add(newHistoryEntry);
            // Selected only after it is added, so the selection is always an item already in
            // Assets.
            base.SelectedAsset = newHistoryEntry;
        }

        public ImageSource TabHeaderImageSource
        {
            get
            {
                // Builds a new BitmapImage from a fixed URI on every read rather than caching one.
                return new BitmapImage(new Uri(StringTable.Get(-543098710)));
            }
        }

        public string TabHeaderText
        {
            get
            {
                return StringTable.Get(-543098776);
            }
        }
    }
}

/*
 * Creates the tab view model for editing waypoints and exposes its header image and text. When the
 * base class asks for content, it adds one new waypoint tab item to the shared tab collection,
 * stamped with the current local time, and selects that item.
 */
namespace Views
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// View model for the waypoint tab.
    /// </summary>
    public sealed class WaypointTabViewModel : PreviewViewModel
    {
        public WaypointTabViewModel(WaypointModel model, NotifyingCollection<ITabItem> tabItems) : base(model, tabItems)
        {
        }

        protected override void InitializeContent()
        {
            var fs = new WaypointTabItem();
            fs.Time = DateTime.Now;
            var raw = fs;
            TabItems.Add(raw);
            SelectedAsset = raw;
        }

        /// <summary>
        /// Gets the tab header image source displayed on home tab.
        /// </summary>
        public ImageSource TabHeaderImageSource
        {
            get
            {
                // A new BitmapImage is built on every read of this property; nothing is cached.
                return new BitmapImage(new Uri("pack://application:,,,/BraleZo.GUI;component/Resources/reefFolder.jpg"));
            }
        }

        public string TabHeaderText
        {
            get
            {
                return "Edit Waypoints";
            }
        }
    }
}

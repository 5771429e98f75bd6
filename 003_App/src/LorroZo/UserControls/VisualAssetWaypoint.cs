using LorroZo.Models;
using LorroZo.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Represents one waypoint rendered
    /// </summary>
    public class VisualAssetWaypoint : SelectableItem
    {
        private WaypointViewModel _waypoint;

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="waypoint"></param>
        public VisualAssetWaypoint(WaypointViewModel waypoint)
        {
            Waypoint = waypoint;
            // A regular, not weak, subscription. The waypoint keeps this asset reachable for as
            // long as the handler stays attached.
            Waypoint.PropertyChanged += Waypoint_PropertyChanged;

            CanDrag = true;
            CanSelect = true;
            CanMultiSelect = true;
            CanMouseOver = true;
        }

        /// <summary>
        /// Get/Set the attached waypoint
        /// </summary>
        public WaypointViewModel Waypoint { get { return _waypoint; } set { _waypoint = value; } }

        private void Waypoint_PropertyChanged(object sender, System.EventArgs e)
        {
            // Any waypoint property change is relayed as a change of the whole asset.
            if (VisualAssetChanged != null)
                VisualAssetChanged(this);
        }

        /// <summary>
        /// Determine multi-select
        /// </summary>
        /// <param name="extent"></param>
        /// <returns></returns>
        public override bool MultiSelect(GeographicExtent extent)
        {
            // Selected only when the waypoint's own position lies inside the extent. A null extent
            // gives false.
            if (extent != null && extent.Contains(Waypoint.Model.Latitude, Waypoint.Model.Longitude))
                return true;

            return false;
        }

        /// <summary>
        /// Handle Edit modal
        /// </summary>
        public override void Edit()
        {
            Waypoint.ShowEditDialog();
        }

        /// <summary>
        /// Provide menu items
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<object> ProvideMenuItems()
        {
            // The menu is built entirely by the waypoint view model, so this asset adds no items
            // of its own.
            return Waypoint.ProvideMenuItems();
        }
    }
}

/*
 * Builds the asset item for one of three visual-asset control types: track, project or waypoint.
 * Each item gets a fixed "View on ..." label, the selected items and a 16-pixel icon loaded from
 * the application's pack resources. Any other type gives null.
 */
using System.Collections.Generic;

public static class VisualAssetFactory
{
    public static AssetItem CreateVisualAsset(System.Type type, List<SelectableItem> selectedAssets)
    {
        // Types are compared exactly, so a subclass of these control types does not match and
        // falls through to null.
        if (type == typeof(LorroZo.UserControls.VisualAssetTrackAsset))
        {
            var trackItem = new TrackAssetItem();
            trackItem.SetAssetName("View on Track...");
            trackItem.Items = selectedAssets;
            trackItem.AssetIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Icons/16/axis.png"));
            return trackItem;
        }

        if (type == typeof(LorroZo.UserControls.VisualAssetProjectAsset))
        {
            var projectItem = new ProjectAssetItem();
            projectItem.SetAssetName("View on Project...");
            projectItem.Items = selectedAssets;
            projectItem.AssetIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Sidescan_Operator_Modules/Data_Explorer/16px/compass16.png"));
            return projectItem;
        }

        if (type == typeof(LorroZo.UserControls.VisualAssetWaypoint))
        {
            // The waypoint type is served by a WaypointRegrouper item.
            var waypointItem = new WaypointRegrouper();
            waypointItem.SetAssetName("View on Waypoint...");
            waypointItem.Items = selectedAssets;
            waypointItem.AssetIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Sidescan_Operator_Modules/Data_Explorer/16px/pin16.png"));
            return waypointItem;
        }

        // Callers must handle null for unrecognised types.
        return null;
    }
}

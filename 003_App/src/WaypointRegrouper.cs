using System.Collections.Generic;
using System.Linq;
using LorroZo.UserControls;
using Views;

public sealed class WaypointRegrouper : AssetItem
{
    /// <summary>
    /// Groups the waypoints by their route in item order and deletes each group from its route as
    /// one undo step; the delete dialog has asked already. Every item must be a
    /// VisualAssetWaypoint, or Cast throws.
    /// </summary>
    public override void Update()
    {
        var groups = new Dictionary<WaypointsEditorViewModel, List<WaypointViewModel>>();
        foreach (var asset in Items.Cast<VisualAssetWaypoint>())
        {
            if (!groups.ContainsKey(asset.Waypoint.WaypointCollectionViewModel))
            {
                groups[asset.Waypoint.WaypointCollectionViewModel] = new List<WaypointViewModel>();
            }
            groups[asset.Waypoint.WaypointCollectionViewModel].Add(asset.Waypoint);
        }
        foreach (var group in groups)
        {
            group.Key.DeleteWaypoints(group.Value);
        }
    }
}

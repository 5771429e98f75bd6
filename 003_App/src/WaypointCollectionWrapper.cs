using LorroZo.Models;
using Views;

/// <summary>
/// Tree item for one waypoint collection; it shows the base node's menu.
/// </summary>
public sealed class WaypointCollectionWrapper : TreeNodeViewModel
{
    public WaypointCollectionWrapper(WaypointCollection model, FolderBrowserModel treeViewModel)
        : base(model, treeViewModel, true, true)
    {
    }
}

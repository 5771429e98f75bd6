using LorroZo.Models;

/// <summary>
/// Moves a waypoint out of its collection into another one, in memory and in the workspace database.
/// </summary>
public sealed class AssignCollectionAction : UndoableAction
{
    public AssignCollectionAction(WaypointCollection collection, Waypoint waypoint)
    {
        Description = "Move Waypoint";
        SetExecuteHandler(() =>
        {
            waypoint.WaypointCollection?.DeleteWaypoint(waypoint);
            waypoint.WaypointCollection = collection;
            collection.AddWaypoint(waypoint);
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateWaypoint(waypoint);
        });
    }
}

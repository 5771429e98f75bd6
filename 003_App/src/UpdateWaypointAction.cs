using LorroZo.Models;

/// <summary>
/// Writes a waypoint's fields, as they stand when it runs, back to the workspace database.
/// </summary>
public sealed class UpdateWaypointAction : UndoableAction
{
    public UpdateWaypointAction(WaypointCollection waypoints, Waypoint waypoint, string description)
    {
        Description = description;
        SetExecuteHandler(() => new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateWaypoint(waypoint));
    }
}

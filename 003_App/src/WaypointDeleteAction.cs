/// <summary>
/// Undoable action that deletes a waypoint from the in-memory collection and then from the
/// database. Undo inserts the stored waypoint back into the database first and then re-adds it to
/// the collection.
/// </summary>
public sealed class WaypointDeleteAction : UndoableAction
{
    private LorroZo.Models.Waypoint deletedWaypoint;

    public WaypointDeleteAction(LorroZo.Models.WaypointCollection waypoints, LorroZo.Models.Waypoint waypoint)
    {
        this.Description = "Delete Waypoint";
        this.deletedWaypoint = waypoint;
        this.SetExecuteHandler(() =>
        {
            waypoints.DeleteWaypoint(waypoint);
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).DeleteWaypoint(waypoints, waypoint);
        });
        this.SetUndoHandler(() =>
        {
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).InsertWaypoint(waypoints, this.deletedWaypoint);
            waypoints.AddWaypoint(this.deletedWaypoint);
        });
        
    }
}

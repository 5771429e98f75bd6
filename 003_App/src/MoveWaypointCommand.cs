using LorroZo.Models;

/// <summary>
/// Stores a waypoint dragged to where it now stands; undo puts it back at the longitude and
/// latitude it was dragged from and stores that.
/// </summary>
public sealed class MoveWaypointCommand : UndoableAction
{
    public MoveWaypointCommand(WaypointCollection collection, Waypoint waypoint, double startLongitude, double startLatitude)
    {
        Description = "Move Waypoint";
        double longitude = waypoint.Longitude;
        double latitude = waypoint.Latitude;

        SetExecuteHandler(() =>
        {
            waypoint.Longitude = longitude;
            waypoint.Latitude = latitude;
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateWaypoint(waypoint);
        });
        SetUndoHandler(() =>
        {
            waypoint.Longitude = startLongitude;
            waypoint.Latitude = startLatitude;
            new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateWaypoint(waypoint);
        });
    }
}

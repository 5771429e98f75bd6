using System.Text;
using LorroZo;
using LorroZo.Models;

/// <summary>
/// AddWaypointCommand is the class that is pushed onto the stack. It adds a waypoint to a collection and stores it in the database.
/// </summary>
public sealed class AddWaypointCommand : UndoableAction
{
    /// <summary>
    /// Id is the id of the waypoint in the database
    /// </summary>
    private long Id;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="waypoints">the waypoint collection the waypoint will be added to</param>
    /// <param name="waypoint">the waypoint thats being added</param>
    public AddWaypointCommand(WaypointCollection waypoints, Waypoint waypoint)
    {
        // The database id is assigned inside the execute action, so every redo inserts the
        // waypoint again and overwrites Id and waypoint.Id with the new value.
        Description = ResourceProvider.GetString("LID_RM_AddWaypoint");
        // this is the method that will be executed and do the addwaypoint
        SetExecuteHandler(() => 
        {
            //add the waypoint to the waypoint collection
            waypoints.AddWaypoint(waypoint);

            //store the waypoint in the database and get its id
            Id = new WaypointCollectionRepository(WorkspaceManager.Instance.DB).InsertWaypointWithChildren(waypoints, waypoint);

            //add the id to the new waypoint
            waypoint.Id = Id;
        });
    }
}

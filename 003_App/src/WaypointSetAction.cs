/*
 * An undoable action that adds clones of the given waypoints to a collection. The clones are made
 * when the action is built. Executing writes their rows under the collection's id, then links each
 * clone to the collection.
 */
using System.Collections.Generic;
using LorroZo.Models;

public sealed class WaypointSetAction : UndoableAction
{
	private List<Waypoint> waypointCopies;

	public WaypointSetAction(WaypointCollection collection, IEnumerable<Waypoint> waypoints)
	{
		Description = StringTable.Lookup(303926204);
		waypointCopies = new List<Waypoint>();
		foreach (Waypoint item in waypoints)
		{
			waypointCopies.Add(item.Clone() as Waypoint);
		}
		SetExecuteHandler(delegate
		{
			// Rows go to the database before the in-memory collection is updated.
			new WaypointCollectionRepository(WorkspaceManager.Instance.DB).InsertWaypointRows(waypointCopies, collection.Id);
			foreach (Waypoint waypoint in waypointCopies)
			{
				waypoint.WaypointCollection = collection;
				collection.AddWaypoint(waypoint);
			}
		});
	}
}

/*
 * Builds an undoable deletion of waypoints. Executing removes each waypoint from its collection in
 * memory and then deletes all of them from the database. Undo adds each group back to its
 * collection and saves its rows under that collection's id.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

#endregion

public sealed class WaypointCollectionSync : UndoableAction
{
	public WaypointCollectionSync(IEnumerable<Waypoint> waypoints)
	{
		// Grouping happens at construction, so undo restores each waypoint to the collection it
		// belonged to when the action was built.
		Dictionary<WaypointCollection, List<Waypoint>> dictionary = new Dictionary<WaypointCollection, List<Waypoint>>();
		foreach (Waypoint waypoint in waypoints)
		{
			if (!dictionary.ContainsKey(waypoint.WaypointCollection))
			{
				dictionary[waypoint.WaypointCollection] = new List<Waypoint>();
			}
			dictionary[waypoint.WaypointCollection].Add(waypoint);
		}
		Description = StringTable.Lookup(303925616);
		SetExecuteHandler(delegate
		{
			// The waypoints sequence is enumerated again here and in the ToList below, so a lazy
			// sequence is evaluated twice.
			foreach (Waypoint waypoint2 in waypoints)
			{
				waypoint2.WaypointCollection.DeleteWaypoint(waypoint2);
			}
			new WaypointCollectionRepository(WorkspaceManager.Instance.DB).DeleteWaypoints(waypoints.ToList());
		});
		SetUndoHandler(delegate
		{
			foreach (KeyValuePair<WaypointCollection, List<Waypoint>> item in dictionary)
			{
				item.Key.AddWaypoints(item.Value);
				new WaypointCollectionRepository(WorkspaceManager.Instance.DB).SaveWaypointRows(item.Value, item.Key.Id);
			}
		});
	}
}

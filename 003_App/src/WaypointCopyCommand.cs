/*
 * Adds clones of the waypoints to the given collection, or to a new one the user is prompted for,
 * and does nothing if that prompt is cancelled. Additions go through WaypointSetAction. When
 * syncOriginals is set, the original waypoints then go through WaypointCollectionSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

public sealed class WaypointCopyCommand : System.Windows.Input.ICommand
{
	private List<Waypoint> waypoints;

	private WaypointCollection targetCollection;

	private bool syncOriginals;

	internal WaypointCopyCommand(List<Waypoint> waypoints, WaypointCollection targetCollection, bool syncOriginals)
	{
		this.waypoints = waypoints;
		this.targetCollection = targetCollection;
		this.syncOriginals = syncOriginals;
	}

	private void AddWaypoints(WaypointCollection collection, IEnumerable<Waypoint> items)
	{
		WaypointSetAction action = new WaypointSetAction(collection, items);
		action.getExecute().Invoke();
	}

	private void SyncWaypoints(IEnumerable<Waypoint> items)
	{
		new WaypointCollectionSync(items).getExecute().Invoke();
	}

	private List<Waypoint> CloneWaypoints(List<Waypoint> items)
	{
		// Cloning keeps the target's waypoints separate objects from the source's. A clone that is
		// not a Waypoint becomes null.
		return items.Select((Waypoint waypoint) => waypoint.Clone() as Waypoint).ToList();
	}

	public void Execute(object parameter)
	{
		if (targetCollection == null)
		{
			WaypointCollection waypointCollection = WaypointCollectionCommand.PromptNewWaypointCollection();
			if (waypointCollection != null)
			{
				AddWaypoints(waypointCollection, CloneWaypoints(waypoints));
				if (syncOriginals)
				{
					SyncWaypoints(waypoints);
				}
			}
		}
		else
		{
			AddWaypoints(targetCollection, CloneWaypoints(waypoints));
			if (syncOriginals)
			{
				SyncWaypoints(waypoints);
			}
		}
	}

	public bool CanExecute(object parameter)
	{
		return true;
	}

	public event EventHandler CanExecuteChanged;
}

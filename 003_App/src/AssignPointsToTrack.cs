#region Using Directives

using System.Collections.Generic;
using LorroZo.Models;

#endregion

public sealed class AssignPointsToTrack : UndoableAction
{
	public AssignPointsToTrack(GPSDepthTrack track, IEnumerable<DepthSample> points)
	{
		SetExecuteHandler(delegate
		{
			// Reassigns the points to the track through the database service only; no in-memory
			// model is changed here.
			new DepthDataService(WorkspaceManager.Instance.DB).DepthPoints_Update(track, points);
		});
	}
}

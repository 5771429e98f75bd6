#region Using Directives

using System.Collections.Generic;
using LorroZo.Models;
using LorroZo.Models.Serialization;

#endregion

public sealed class AssignPointsToTrack : UndoableAction
{
	public AssignPointsToTrack(GPSDepthTrack track, IEnumerable<DepthSample> points)
	{
		SetExecuteHandler(delegate
		{
			// Writes the points, with their hardness values, to the track's rows; no in-memory model
			// is changed here.
			new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertTrackPointsAndHardness(track, points);
		});
	}
}

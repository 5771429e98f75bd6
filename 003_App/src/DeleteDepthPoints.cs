/*
 * Builds an undoable action that deletes the given depth samples from the workspace database when
 * executed. The sequence is enumerated only then, not at construction.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models.Serialization;

#endregion

public sealed class DeleteDepthPoints : UndoableAction
{
	public DeleteDepthPoints(IEnumerable<DepthSample> depth)
	{
		Description = StringTable.Lookup(303925268);
		SetExecuteHandler(delegate
		{
			new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).DeleteTrackPoints(depth.ToList());
		});
	}
}

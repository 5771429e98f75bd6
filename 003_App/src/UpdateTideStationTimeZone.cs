/*
 * Builds an undoable action that, when executed, sets the tide station's time zone and saves the
 * station to the workspace database.
 */
#region Using Directives

using System;
using LorroZo.Models;

#endregion

public sealed class UpdateTideStationTimeZone : UndoableAction
{
	public UpdateTideStationTimeZone(TideStation tideStation, TimeZoneInfo timeZone)
	{
		SetExecuteHandler(delegate
		{
			tideStation.TimeZone = timeZone;
			new TideStationRepository(WorkspaceManager.Instance.DB).UpdateTideStation(tideStation);
		});
	}
}

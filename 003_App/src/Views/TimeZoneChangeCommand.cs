using System;
using LorroZo.Models;

namespace Views
{
    /// <summary>
    /// Sets a waypoint set's time zone and writes it to the workspace database.
    /// </summary>
    public sealed class TimeZoneChangeCommand : UndoableAction
    {
        public TimeZoneChangeCommand(WaypointCollection collection, TimeZoneInfo timeZone)
        {
            SetExecuteHandler(() =>
            {
                collection.TimeZone = timeZone;
                new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateTimeZone(collection);
            });
        }
    }
}

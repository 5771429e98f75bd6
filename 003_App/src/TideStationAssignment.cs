/*
 * Undoable action that assigns a tide station to a depth track and saves the change through the
 * track serializer, remembering the previous station.
 */
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class TideStationAssignment : UndoableAction
{
    TideStation? _originalStation = null;

    public TideStationAssignment(GPSDepthTrack cl, TideStation station)
    {
        _originalStation = cl.TideStation;

        SetExecuteHandler(() =>
        {
            cl.TideStation = station;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateTideStation(cl);
        });
    }
}

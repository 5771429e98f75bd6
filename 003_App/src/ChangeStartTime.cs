using System;
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class ChangeStartTime : UndoableAction
{
    public ChangeStartTime(GPSDepthTrack track, DateTimeOffset startTime)
    {
        // Setting the start time moves the end time with it.
        SetExecuteHandler(() =>
        {
            track.StartTime = startTime;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateStartTime(track);
        });
    }
}

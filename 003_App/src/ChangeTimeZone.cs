using System;
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class ChangeTimeZone : UndoableAction
{
    public ChangeTimeZone(GPSDepthTrack track, TimeZoneInfo timeZone)
    {
        SetExecuteHandler(() =>
        {
            track.TimeZone = timeZone;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateTimeZone(track);
        });
    }
}

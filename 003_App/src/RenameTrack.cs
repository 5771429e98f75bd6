using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class RenameTrack : UndoableAction
{
    public RenameTrack(GPSDepthTrack track, string name)
    {
        // The name is assigned before UpdateName, which reads it from the track.
        SetExecuteHandler(() =>
        {
            track.Name = name;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateName(track);
        });
    }
}

using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class ChangeSourceFile : UndoableAction
{
    public ChangeSourceFile(GPSDepthTrack track, string filename)
    {
        SetExecuteHandler(() =>
        {
            track.OriginalFilename = filename;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateOriginalFilename(track);
        });
    }
}

using LorroZo.Models;

public sealed class DepthTrackUpdateTask : UndoableAction
{
    public DepthTrackUpdateTask(GPSDepthTrack track, string name)
    {
        // The track is deleted before being saved again; if saving fails, the deleted copy is not
        // restored.
        this.SetExecuteHandler(() =>
        {
            new DepthDataService(WorkspaceManager.Instance.DB).DeleteTrack(track);
            new DepthDataService(WorkspaceManager.Instance.DB).SaveTrack(track);
        });
    }
}

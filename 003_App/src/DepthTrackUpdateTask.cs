/*
 * Undoable action whose execute step re-saves a depth track by deleting its stored record and then
 * inserting it again, through the workspace's current database.
 */
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class DepthTrackUpdateTask : UndoableAction
{
    public DepthTrackUpdateTask(GPSDepthTrack track, string name)
    {
        this.SetExecuteHandler(() =>
        {
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).Delete(new[] { track });
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).Insert(track);
        });
    }
}

using System.Collections.Generic;
using LorroZo.Models;

/// <summary>
/// The reverse of TrackCommand for one track: execute takes the track out of the project and the
/// workspace database, undo puts it back in both.
/// </summary>
public sealed class ProjectTrackRemoval : UndoableAction
{
    public ProjectTrackRemoval(Project project, GPSDepthTrack track)
    {
        var attach = new TrackCommand(project, new List<GPSDepthTrack> { track });
        SetExecuteHandler(attach.getUndo().Invoke);
        SetUndoHandler(attach.getExecute().Invoke);
        Description = "Detach Track From Project";
    }
}

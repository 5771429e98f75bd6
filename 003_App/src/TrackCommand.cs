using System.Collections.Generic;
using LorroZo.Models;

/// <summary>
/// Execute adds the tracks to the project and stores the list returned by AddTracks. Undo removes
/// and deletes each of the original tracks. Both do nothing for a null or empty list.
/// </summary>
public sealed class TrackCommand : UndoableAction
{
    public TrackCommand(Project project, List<GPSDepthTrack> tracks)
    {
        SetExecuteHandler(delegate
        {
            if (tracks != null && tracks.Count > 0)
            {
                var list = project.AddTracks(tracks);
                new ProjectRepository(WorkspaceManager.Instance.DB).SaveDepthTracks(project.Id, list);
            }
        });
        SetUndoHandler(delegate
        {
            if (tracks != null && tracks.Count > 0)
            {
                foreach (var track in tracks)
                {
                    project.RemoveTrack(track);
                    new ProjectRepository(WorkspaceManager.Instance.DB).DeleteDepthTrack(project, track);
                }
            }
        });
        // tracks is dereferenced here without a null check, so a null list throws during
        // construction.
        Description = string.Format("Add Track{0} To Project", tracks.Count > 1 ? "s" : string.Empty);
    }
}

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

/// <summary>
/// Sending tracks to a survey: a new project that holds them, ready for its grid view.
/// </summary>
public sealed partial class WorkspaceManager
{
    /// <summary>
    /// Makes a project named after the first track (asking for the name when prompt is true) and
    /// adds the depth tracks among the models to it. Nothing happens when no track is given or
    /// the naming is cancelled.
    /// </summary>
    public void ExportToSurvey(IEnumerable<NamedRecord> models, bool prompt)
    {
        var tracks = models.OfType<GPSDepthTrack>().ToList();
        if (tracks.Count == 0)
            return;
        var project = OpenProjectCommand.OpenProject(tracks[0].Name, prompt);
        if (project != null)
            new TrackCommand(project, tracks).getExecute().Invoke();
    }
}

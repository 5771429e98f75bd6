using System.Collections.Generic;
using LorroZo.Models;

/// <summary>
/// The sonar files read for the tracks of the open workspace, each read once on first use and
/// released with the workspace.
/// </summary>
public static class ResourceCleanup
{
    private static readonly Dictionary<GPSDepthTrack, SonarFile> sonarFiles = new Dictionary<GPSDepthTrack, SonarFile>();

    /// <summary>
    /// Null for a track without sonar.
    /// </summary>
    public static SonarFile GetSonarFile(GPSDepthTrack track)
    {
        SonarFile file;
        if (!sonarFiles.TryGetValue(track, out file) && track.HasSonar)
        {
            file = LorroZo.SonarSetBuilder.Build(track.OriginalFilename, track.ImportInfo, false);
            sonarFiles[track] = file;
        }
        return file;
    }

    /// <summary>
    /// Releases the sonar file of one track.
    /// </summary>
    public static void Release(GPSDepthTrack track)
    {
        sonarFiles.Remove(track);
    }

    public static void Destroy()
    {
        sonarFiles.Clear();
    }
}

using System.Collections.Generic;
using LorroZo.Models;

/// <summary>
/// The sonar files read for the tracks of the open workspace, each read once on first use and
/// released with the workspace.
/// </summary>
public static partial class ResourceCleanup
{
    private static readonly Dictionary<GPSDepthTrack, SonarFile> sonarFiles = new Dictionary<GPSDepthTrack, SonarFile>();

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

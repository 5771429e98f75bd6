using LorroZo.Models;

public static partial class ResourceCleanup
{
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
}

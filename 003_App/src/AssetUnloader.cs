using LorroZo.Models;

/// <summary>
/// Frees what an asset holds loaded when it leaves the workspace.
/// </summary>
public sealed class AssetUnloader
{
    private readonly GPSDepthTrack _track;

    private AssetUnloader(GPSDepthTrack track)
    {
        _track = track;
    }

    /// <summary>
    /// Null for an asset that holds nothing loaded; a track holds its sonar file.
    /// </summary>
    public static AssetUnloader GetUnloader(NamedRecord asset)
    {
        var track = asset as GPSDepthTrack;
        return track != null ? new AssetUnloader(track) : null;
    }

    public void Unload()
    {
        ResourceCleanup.Release(_track);
    }
}

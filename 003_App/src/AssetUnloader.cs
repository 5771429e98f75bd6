using LorroZo.Models;

/// <summary>
/// Frees what an asset holds loaded when it leaves the workspace, and updates what depends on it.
/// </summary>
public sealed class AssetUnloader
{
    private readonly GPSDepthTrack _track;
    private readonly IRefreshable _dependents;

    private AssetUnloader(GPSDepthTrack track, IRefreshable dependents = null)
    {
        _track = track;
        _dependents = dependents;
    }

    /// <summary>
    /// Null for an asset that holds nothing loaded; a track holds its sonar file, and the projects
    /// and mosaics that hold it, and the tracks that use a tide station, depend on them.
    /// </summary>
    public static AssetUnloader GetUnloader(NamedRecord asset)
    {
        if (asset is TideStation station)
            return new AssetUnloader(null, new TideStationTrackUpdater(station));
        var track = asset as GPSDepthTrack;
        return track != null ? new AssetUnloader(track, new TrackRemover(track)) : null;
    }

    public void Unload()
    {
        if (_track != null)
            ResourceCleanup.Release(_track);
        _dependents?.Refresh();
    }
}

/*
 * Detaches a tide station from every workspace depth track that references it. Each change runs at
 * once by invoking the action's execute delegate.
 */
using LorroZo.Models;

public sealed class TideStationTrackUpdater : IRefreshable
{
    private TideStation _station { get; set; }

    public TideStationTrackUpdater(TideStation station)
    {
        _station = station;
    }

    public void Refresh()
    {
        var tracks = WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)];

        foreach (GPSDepthTrack track in tracks)
        {
            if (track.TideStation == _station)
            {
                new TideStationAssignment(track, null).getExecute().Invoke();

                // A track whose tide source was the station is also switched to no source, so it
                // doesn't keep a station-based source after the station is cleared.
                if (track.TideInfoSource == eTideInfoSource.TideStation)
                    new TideSourceBinding(track, eTideInfoSource.None).getExecute().Invoke();
            }
        }
    }
}

/*
 * Undoable action that, when executed, sets a track's TideInfoSource and writes it to the
 * workspace database through GPSDepthTrackSerializer.
 */
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class TideSourceBinding : UndoableAction
{
    private eTideInfoSource previousSource;

    public TideSourceBinding(GPSDepthTrack track, eTideInfoSource source)
    {
        // Read when the action is constructed, before the handler runs.
        previousSource = track.TideInfoSource;

        SetExecuteHandler(() =>
        {
            track.TideInfoSource = source;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateTideInfoSource(track);
        });
    }
}

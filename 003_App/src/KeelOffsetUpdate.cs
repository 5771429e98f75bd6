/*
 * Undoable action whose execute handler sets a track's KeelOffset_cm and writes that offset to the
 * workspace database through GPSDepthTrackSerializer.
 */
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class KeelOffsetUpdate : UndoableAction
{
    public KeelOffsetUpdate(GPSDepthTrack track, int keelOffset)
    {
        SetExecuteHandler(() =>
        {
            track.KeelOffset_cm = keelOffset;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateKeelOffset(track);
        });
    }
}

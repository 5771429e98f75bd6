using LorroZo.Models;

public sealed class KeelOffsetUpdate : UndoableAction
{
    public KeelOffsetUpdate(GPSDepthTrack track, int keelOffset)
    {
        SetExecuteHandler(() =>
        {
            track.KeelOffset_cm = keelOffset;
            // Depths are reprocessed right after the offset, in centimetres, is stored.
            new DepthDataService(WorkspaceManager.Instance.DB).gdi(track);
        });
    }
}

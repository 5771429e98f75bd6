/*
 * Undoable action whose execute step sets the track's water-level offset in centimetres.
 */
using LorroZo.Models;

public sealed class TrackOffsetOperation : UndoableAction
{
    public TrackOffsetOperation(GPSDepthTrack track, float WaterLevelOffset)
    {
        SetExecuteHandler(() =>
        {
            track.WaterLevelOffset_cm = WaterLevelOffset;
        });
    }
}

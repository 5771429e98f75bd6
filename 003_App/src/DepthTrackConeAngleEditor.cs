/*
 * Undoable edit that records the track's current cone angle, then on execute sets the new angle
 * and saves it through GPSDepthTrackSerializer.
 */
using LorroZo.Models;
using LorroZo.Models.Serialization;

public sealed class DepthTrackConeAngleEditor : UndoableAction
{
    private int fOldConeAngle;

    public DepthTrackConeAngleEditor(GPSDepthTrack track, int newConeAngle)
    {
        fOldConeAngle = track.ConeAngle;
        SetExecuteHandler(new UndoableAction.ExecuteHandler(() =>
        {
            track.ConeAngle = newConeAngle;
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateConeAngle(track);
        }));
    }
}

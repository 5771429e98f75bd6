using System.Collections.Generic;
using LorroZo.Models.Serialization;

public sealed class DeleteTrackpointsRequest : DepthTrackSaver
{
    /// <summary>
    /// Removes the points from the track and the workspace; undoing puts them back.
    /// </summary>
    public DeleteTrackpointsRequest(ITrackSeries series, List<DepthSample> points)
    {
        SetExecuteHandler(new ExecuteHandler(delegate
        {
            SetDepthPoints(new List<DepthSample>(points));
            series.DeleteTrackPoints(GetDepthPoints());
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).DeleteTrackPoints(GetDepthPoints());
        }));
        SetUndoHandler(new UndoHandler(SaveTrackPoints));
    }
}

using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.Serialization;

public sealed class DepthFilterRequest : DepthTrackSaver
{
    /// <summary>
    /// Removes the points inside the extent (the whole track when no region is drawn) whose depth
    /// lies outside the range; undoing puts them back.
    /// </summary>
    public DepthFilterRequest(ITrackSeries series, double minDepth, double maxDepth, GeographicExtent extent)
    {
        SetExecuteHandler(new ExecuteHandler(delegate
        {
            SetDepthPoints(new List<DepthSample>(series.ApplyDepthFilter(minDepth, maxDepth, extent ?? series.Extent)));
            if (GetDepthPoints().Count > 0)
                new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).DeleteTrackPoints(GetDepthPoints());
        }));
        SetUndoHandler(new UndoHandler(SaveTrackPoints));
    }
}

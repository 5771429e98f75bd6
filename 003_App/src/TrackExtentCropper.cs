/*
 * Undoable action whose execute step takes the points a series returns for a geographic extent and
 * deletes them from the database. It keeps them, so the undo step can save them back.
 */
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.Serialization;

public sealed class TrackExtentCropper : DepthTrackSaver
{
    public TrackExtentCropper(ITrackSeries series, GeographicExtent extent)
    {
        Description = StringTable.Lookup(303925303);
        SetExecuteHandler(new ExecuteHandler(delegate
        {
            SetDepthPoints(new List<DepthSample>(series.CropToRange(extent)));
            // The database call is skipped when the crop yields no points.
            if (GetDepthPoints().Count > 0)
                new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).DeleteTrackPoints(GetDepthPoints());
        }));
        SetUndoHandler(new UndoHandler(SaveTrackPoints));
    }
}

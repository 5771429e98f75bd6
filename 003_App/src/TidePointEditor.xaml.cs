/*
 * Wraps the deletion of one tide offset point as an undoable action, whose execute step removes
 * the point from the tide's list and then from the database table.
 */
using LorroZo.Models;

public sealed class TideOffsetPointAction : UndoableAction
{
    TideOffsetPoint EditedPoint;

    public TideOffsetPointAction(UserTidePoints tide, TideOffsetPoint point)
    {
        //Create Copy of Point
        EditedPoint = new TideOffsetPoint() { Time = point.Time, Depth_cm = point.Depth_cm };
        SetExecuteHandler(new ExecuteHandler(() =>
        {
            tide.RemoveTideOffsetPoint(point);
            new TideStationRepository(WorkspaceManager.Instance.DB).DeleteTidePoint(tide.TidePointsTableId, point);
        }));
    }
}

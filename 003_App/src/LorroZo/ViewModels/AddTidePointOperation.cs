using LorroZo.Models;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// Adds a point to the user's tide points and stores it in that tide's point table.
    /// </summary>
    public sealed class AddTidePointOperation : UndoableAction
    {
        public AddTidePointOperation(UserTidePoints tide, TideOffsetPoint point)
        {
            SetExecuteHandler(new ExecuteHandler(() =>
            {
                tide.AddTideOffsetPoint(point);
                new TideStationRepository(WorkspaceManager.Instance.DB).InsertTidePoint(tide.TidePointsTableId, point);
            }));
        }
    }
}

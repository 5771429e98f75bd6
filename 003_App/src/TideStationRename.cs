/*
 * Undoable action that, when executed, renames a tide station and writes it back to the workspace
 * database.
 */
using LorroZo.Models;

public sealed class TideStationRename : UndoableAction
{
    public TideStationRename(TideStation gauge, string newName)
    {
        SetExecuteHandler(new ExecuteHandler(delegate
        {
            gauge.Name = newName;
            new TideStationRepository(WorkspaceManager.Instance.DB).UpdateTideStation(gauge);
        }));
    }
}

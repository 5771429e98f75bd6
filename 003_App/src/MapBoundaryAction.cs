/*
 * An undoable action whose execution writes the given map boundary to the current workspace
 * database through a project repository; its description comes from the string table.
 */
using LorroZo.Models;

internal sealed class MapBoundaryAction: UndoableAction
{
    private readonly MapBoundary boundary;

    internal MapBoundaryAction(MapBoundary boundary)
    {
        this.boundary = boundary;
        this.Description = StringTable.Lookup(303924956);
        SetExecuteHandler(new UndoableAction.ExecuteHandler(Execute));
    }
    private void Execute()
    {
        ProjectRepository boundService = new ProjectRepository(WorkspaceManager.Instance.DB);
        boundService.UpdateBoundary(this.boundary);
    }
}

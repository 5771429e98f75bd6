/*
 * Undoable action that, when executed, saves the given project's grid settings to the workspace
 * database.
 */
using LorroZo.Models;

public sealed class ProjectImportCommand : UndoableAction
{
    public ProjectImportCommand(Project project)
    {
        SetExecuteHandler(new UndoableAction.ExecuteHandler(() =>
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateGridSettings(project)));
    }
}

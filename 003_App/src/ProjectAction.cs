/// <summary>
/// Undoable action that, when executed, saves the project's hardness settings to the workspace
/// database.
/// </summary>
internal sealed class ProjectAction : UndoableAction
{
    internal ProjectAction(LorroZo.Models.Project project)
    {
        this.SetExecuteHandler(() =>
        {
            new ProjectRepository(WorkspaceManager.Instance.DB).SaveHardnessSettings(project);
        });
    }
}

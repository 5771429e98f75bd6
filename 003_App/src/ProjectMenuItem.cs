/// <summary>
/// Undoable action that, when executed, updates the given project's map layer opacity through a new
/// project repository.
/// </summary>
public sealed class ProjectMenuItem : UndoableAction
{
    public ProjectMenuItem(LorroZo.Models.Project project)
    {
        SetExecuteHandler(new ExecuteHandler(() =>
        {
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateMapLayerOpacity(project);
        }));
    }
}

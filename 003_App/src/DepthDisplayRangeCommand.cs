public sealed class DepthDisplayRangeCommand : UndoableAction
{
    /// <summary>
    /// Executing saves the project's depth display settings (colour mode and depth range). No
    /// undo is set.
    /// </summary>
    public DepthDisplayRangeCommand(LorroZo.Models.Project project)
    {
        SetExecuteHandler(() =>
        {
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateDepthDisplaySettings(project);
        });
    }
}

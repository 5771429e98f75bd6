/*
 * Undoable action whose execute step sets the project's water level offset and writes it to the
 * workspace database.
 */
using LorroZo.Models;

public sealed class WaterLevelOffsetAction : UndoableAction
{
    public WaterLevelOffsetAction(Project project, float imOffset)
    {
        SetExecuteHandler(new ExecuteHandler(() =>
        {
            project.WaterLevelOffset = imOffset;
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateWaterLevelOffset(project);
        }));
    }
}

using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

/// <summary>
/// Execute makes the extent the project's map area, and undo puts the previous one back; both
/// write the range to the workspace database.
/// </summary>
public sealed class HardnessGenerationCommand : UndoableAction
{
    public HardnessGenerationCommand(Project project, GeographicExtent extent)
    {
        var previous = project.DefinedMapRange;
        SetExecuteHandler(delegate
        {
            project.DefinedMapRange = extent;
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateMapRange(project);
        });
        SetUndoHandler(delegate
        {
            project.DefinedMapRange = previous;
            new ProjectRepository(WorkspaceManager.Instance.DB).UpdateMapRange(project);
        });
        Description = "Define Map Area";
    }
}

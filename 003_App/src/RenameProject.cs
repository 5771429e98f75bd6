/*
 * Builds an undoable action that, when executed, sets the project's name and writes it to the
 * workspace database.
 */
#region Using Directives

using LorroZo.Models;

#endregion

public sealed class RenameProject : UndoableAction
{
	public RenameProject(Project project, string newname)
	{
		SetExecuteHandler(delegate
		{
			project.Name = newname;
			new ProjectRepository(WorkspaceManager.Instance.DB).UpdateName(project);
		});
	}
}

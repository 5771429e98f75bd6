/*
 * Undoable action that, when executed, assigns the given extent to a background image and saves it
 * to the workspace database.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Core;

public sealed class ExtentImageEditor : UndoableAction
{
	private readonly GeographicExtent _originalExtent;
	public ExtentImageEditor(BackgroundImage backgroundImage, GeographicExtent extents)
	{
		Description = SR.Operations_AddOrUpdateBackgroundImageExtentPolygonOperation;
		// Cloned at construction, so later changes to the passed extent leave this copy unchanged.
		_originalExtent = extents.Clone();
		
		SetExecuteHandler(() =>
		{
			backgroundImage.Extent = extents;
			new ImageRepository(WorkspaceManager.Instance.DB).UpdateExtent(backgroundImage);
		});
	}
}

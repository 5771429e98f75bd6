/*
 * An undoable action whose execute step inserts the given sidescan mosaic through a
 * SegmentRepository on the workspace database.
 */
using LorroZo.Models.Mosaic;

public sealed class UpdateRasterGridOperation : UndoableAction
{
	public UpdateRasterGridOperation(SidescanMosaic MosaicRaster, string description = "UpdateRasterGrid sidescan mosaic name")
	{
		Description = description;
		SetExecuteHandler(delegate
		{
			new SegmentRepository(WorkspaceManager.Instance.DB).Insert(MosaicRaster);
		});
	}
}

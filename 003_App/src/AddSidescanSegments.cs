/*
 * Builds an undoable action that appends sidescan segments to a mosaic. When it runs, it numbers
 * each segment after the mosaic's existing ones and saves each one to the workspace database under
 * the mosaic's id. Only then does it add the whole list to the mosaic.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models.Mosaic;

#endregion

public sealed class AddSidescanSegments : UndoableAction
{
	private IEnumerable<SidescanTrackView> _segments;

	public AddSidescanSegments(SidescanMosaic mosaic, IEnumerable<SidescanTrackView> segments)
	{
		Description = StringTable.Lookup(303926072);
		// The input is turned into a list once, so the stored field and the handler's indexed loop
		// use the same items.
		IList<SidescanTrackView> segmentList = segments as IList<SidescanTrackView> ?? segments.ToList();
		_segments = segmentList;
		SetExecuteHandler(delegate
		{
			var dB = WorkspaceManager.Instance.DB;
			SegmentRepository persistDB = new SegmentRepository(dB);
			for (int i = 0; i < segmentList.Count; i++)
			{
				// The index comes from the count before AddSegments runs, so three existing
				// segments give the new ones 3, 4, 5.
				segmentList[i].SetIndex(mosaic.SidescanSegments.Count + i);
				persistDB.SaveSegment(mosaic.Id, segmentList[i]);
			}
			mosaic.AddSegments(segmentList);
		});
	}
}

/*
 * Splits a mosaic segment at its visible range as an undoable action. The parts outside the
 * visible start and end become new segments, and undo restores the original bounds and removes
 * those parts. A clone taken at construction holds the times to restore.
 */
using System.Collections.Generic;

using LorroZo.ViewModels.Mosaic;

public sealed class MosaicSegmentSplitCommand : UndoableAction {
	private readonly MosaicSegmentViewModel _segmentViewModel;
	private readonly SidescanTrackView _originalSegment;
	private List<SidescanTrackView> _splitSegments;

	public MosaicSegmentSplitCommand(MosaicSegmentViewModel segmentViewModel) {
		_segmentViewModel = segmentViewModel;
		_originalSegment = segmentViewModel.SidescanSegment.Clone() as SidescanTrackView;
		Description = StringTable.Lookup(303925757);

		SetExecuteHandler(SplitSegment);
		SetUndoHandler(RestoreSegment);
	}

	/// <summary>
	/// Each run starts a new list, so each redo builds and saves fresh clones for the pieces.
	/// </summary>
	private void SplitSegment() {
		_splitSegments = new List<SidescanTrackView>();

		if (_segmentViewModel.VisibleStartTimeMS > _segmentViewModel.StartTimeMS) {
			var before = _segmentViewModel.SidescanSegment.Clone() as SidescanTrackView;
			before.EndTimeMS = _segmentViewModel.VisibleStartTimeMS;
			before.SetEffectiveStart(before.StartTimeMS);
			before.SetEffectiveEnd(before.EndTimeMS);
			_splitSegments.Add(before);
		}

		if (_segmentViewModel.VisibleEndTimeMS < _segmentViewModel.EndTimeMS) {
			var after = _segmentViewModel.SidescanSegment.Clone() as SidescanTrackView;
			after.StartTimeMS = _segmentViewModel.VisibleEndTimeMS;
			after.SetEffectiveStart(after.StartTimeMS);
			after.SetEffectiveEnd(after.EndTimeMS);
			_splitSegments.Add(after);
		}

		// The segment itself is trimmed to the visible range only after the outer pieces have been
		// cloned from its full range.
		_segmentViewModel.StartTimeMS = _segmentViewModel.VisibleStartTimeMS;
		_segmentViewModel.EndTimeMS = _segmentViewModel.VisibleEndTimeMS;

		var repository = new SegmentRepository(WorkspaceManager.Instance.DB);
		repository.UpdateSegment(_segmentViewModel.SidescanSegment);

		foreach (var segment in _splitSegments) {
			// Each piece takes the mosaic's current segment count as its index before it is added,
			// so with three segments the before piece gets 3 and the after piece gets 4.
			segment.SetIndex(_segmentViewModel.SidescanSegment.GetMosaic().SidescanSegments.Count);
			repository.SaveSegment(_segmentViewModel.SidescanSegment.GetMosaic().Id, segment);
			_segmentViewModel.SidescanSegment.GetMosaic().AddSegment(segment);
		}

		_segmentViewModel.SegmentUpdated();
	}

	private void RestoreSegment() {
		_segmentViewModel.StartTimeMS = _originalSegment.StartTimeMS;
		_segmentViewModel.EndTimeMS = _originalSegment.EndTimeMS;
		_segmentViewModel.VisibleStartTimeMS = _originalSegment.GetEffectiveStart();
		_segmentViewModel.VisibleEndTimeMS = _originalSegment.GetEffectiveEnd();
		_segmentViewModel.SegmentUpdated();

		var repository = new SegmentRepository(WorkspaceManager.Instance.DB);
		repository.UpdateSegment(_segmentViewModel.SidescanSegment);

		// After the original segment is restored, the pieces are removed from the mosaic and then
		// deleted from the database.
		_segmentViewModel.SidescanSegment.GetMosaic().RemoveSegments(_splitSegments);
		new SegmentRepository(WorkspaceManager.Instance.DB).DeleteSegments(_splitSegments);
	}
}

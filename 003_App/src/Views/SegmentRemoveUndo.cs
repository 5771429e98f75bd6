using System.Collections.Generic;
using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Removes segments from a mosaic and the workspace; undo stores them again and puts them back.
    /// </summary>
    public sealed class SegmentRemoveUndo : UndoableAction
    {
        public SegmentRemoveUndo(SidescanMosaic mosaic, List<SidescanTrackView> segments)
        {
            Description = "Remove mosaic segments";
            SetExecuteHandler(() =>
            {
                mosaic.RemoveSegments(segments);
                new SegmentRepository(WorkspaceManager.Instance.DB).DeleteSegments(segments);
            });
            SetUndoHandler(() =>
            {
                var repository = new SegmentRepository(WorkspaceManager.Instance.DB);
                foreach (var segment in segments)
                {
                    repository.SaveSegment(mosaic.Id, segment);
                }
                mosaic.AddSegments(segments);
            });
        }
    }
}

using System.Collections.Generic;
using LorroZo.Models.Mosaic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Swaps a mosaic's segments for new ones, in the mosaic and in the workspace; undo swaps them
    /// back.
    /// </summary>
    public sealed class MosaicEditUndo : UndoableAction
    {
        public MosaicEditUndo(SidescanMosaic mosaic, List<SidescanTrackView> newSegments, List<SidescanTrackView> oldSegments)
        {
            Description = "Edit mosaic segments";
            SetExecuteHandler(() => Swap(mosaic, oldSegments, newSegments));
            SetUndoHandler(() => Swap(mosaic, newSegments, oldSegments));
        }

        private static void Swap(SidescanMosaic mosaic, List<SidescanTrackView> remove, List<SidescanTrackView> add)
        {
            var repository = new SegmentRepository(WorkspaceManager.Instance.DB);
            mosaic.RemoveSegments(remove);
            repository.DeleteSegments(remove);
            foreach (var segment in add)
            {
                if (!mosaic.TrackReview)
                {
                    repository.SaveSegment(mosaic.Id, segment);
                }
            }
            mosaic.AddSegments(add);
        }
    }
}

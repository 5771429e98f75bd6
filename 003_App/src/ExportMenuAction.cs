/// <summary>
/// Undoable action that exports the given sidescan track through a segment repository on the
/// workspace database; its undo does nothing.
/// </summary>
public sealed class ExportMenuAction : UndoableAction
{
    private SidescanTrackView _trackView;

    public ExportMenuAction(SidescanTrackView trackView)
    {
        Description = StringTable.Lookup(303924905);
        _trackView = trackView;
        SetExecuteHandler(() => new SegmentRepository(WorkspaceManager.Instance.DB).Export(trackView));
        SetUndoHandler(() => { });
    }
}

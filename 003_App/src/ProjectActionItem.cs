/// <summary>
/// Undoable action whose execute step runs SegmentRepository.kmc on the given track view against
/// the workspace database; undoing does nothing.
/// </summary>
public sealed class ProjectActionItem : UndoableAction
{
    private SidescanTrackView m_TrackView;

    public ProjectActionItem(SidescanTrackView trackView)
    {
        base.Description = "Export BIAs";
        m_TrackView = trackView;
        SetExecuteHandler(() => new SegmentRepository(WorkspaceManager.Instance.DB).kmc(trackView));
        SetUndoHandler(() => { });
    }
}

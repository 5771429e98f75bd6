/// <summary>
/// Undoable action that writes the captured mosaic settings through a segment repository when
/// executed; its undo handler is empty, so undo changes nothing.
/// </summary>
public sealed class ReportMenuItem : UndoableAction
{
    private SidescanMosaicSettings _settings;

    public ReportMenuItem(SidescanMosaicSettings settings)
    {
        Description = StringTable.Lookup(303924976);
        _settings = settings;
        SetExecuteHandler(new ExecuteHandler(() =>
        {
            new SegmentRepository(WorkspaceManager.Instance.DB).Update(_settings);
        }));
        SetUndoHandler(new UndoHandler(() => { }));
    }
}

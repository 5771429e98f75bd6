/// <summary>
///     An action with a description, a do part and an optional undo part, run through
///     UndoRedoManager.
/// </summary>
public abstract class UndoableAction
{
    public delegate void ExecuteHandler();

    public delegate void UndoHandler();

    /// <summary>
    ///     the do part
    /// </summary>
    private ExecuteHandler m_execute;

    /// <summary>
    ///     the undo part, null when the action cannot be undone
    /// </summary>
    private UndoHandler m_undo;

    /// <summary>
    ///     text shown in the undo and redo menu headers
    /// </summary>
    public string Description { get; set; }

    public ExecuteHandler getExecute()
    {
        return m_execute;
    }

    public UndoHandler getUndo()
    {
        return m_undo;
    }

    protected void SetExecuteHandler(ExecuteHandler handler)
    {
        m_execute = handler;
    }

    protected void SetUndoHandler(UndoHandler handler)
    {
        m_undo = handler;
    }
}

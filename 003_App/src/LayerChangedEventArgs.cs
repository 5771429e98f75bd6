using System;

/// <summary>
/// A change of an UndoRedoManager's stacks: a new command, an undo or a redo.
/// </summary>
public sealed partial class LayerChangedEventArgs : EventArgs
{
  public enum ChangeKind
  {
    NewCommand,
    Undo,
    Redo
  }

  private readonly ChangeKind _changeType;
  private readonly UndoableAction _layer;

  public LayerChangedEventArgs(
    ChangeKind changeType,
    UndoableAction layer = null)
  {
    this._layer = layer;
    this._changeType = changeType;
  }

  public ChangeKind GetChangeKind()
  {
    return this._changeType;
  }

  public UndoableAction GetLayer()
  {
    return this._layer;
  }
}

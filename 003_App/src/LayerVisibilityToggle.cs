/*
 * Undoable action that sets Visible to one target value on each sidescan track view in a list, and
 * on undo sets the opposite value on each. Undo does not restore each item's earlier state, so a
 * mixed selection comes back uniform.
 */
using System.Collections.Generic;

public sealed class LayerVisibilityToggle : UndoableAction
{
    private List<SidescanTrackView> _layers;
    private bool _showTarget;

    public LayerVisibilityToggle(List<SidescanTrackView> appPadTabItems, bool target)
    {
        Description = string.Format("Toggles {0} for Selected Items", target ? "Visible" : "Hidden");
        _layers = appPadTabItems;
        _showTarget = target;
        SetExecuteHandler(primaryMethod);
        SetUndoHandler(secondaryMethod);
    }

    private void primaryMethod()
    {
        foreach (var ctx in _layers)
        {
            ctx.Visible = _showTarget;
        }
    }

    private void secondaryMethod()
    {
        foreach (var ctx in _layers)
        {
            ctx.Visible = !_showTarget;
        }
    }
}

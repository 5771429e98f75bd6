/// <summary>
/// Maps a selection state to the pen or brush to draw with: mouse-over gets aqua, selected and
/// multi-selected get yellow, and any other state keeps the caller's own pen or brush.
/// GetVisiblePen returns no pen for all three highlighted states.
/// </summary>
public static class SelectionStyles
{
    static readonly System.Windows.Media.Pen selectedMouseOverPen;
    static readonly System.Windows.Media.Brush mouseOverBrush;
    static readonly System.Windows.Media.Pen multiSelectedMouseOverPen;
    static readonly System.Windows.Media.Brush multipSelectedMouseOverBrush;

    static SelectionStyles()
    {
        // Built once in the static constructor and returned to every caller, so all items share
        // these instances and a change to one would show everywhere.
        mouseOverBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Aqua) { Opacity = 0.7 };
        multipSelectedMouseOverBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow) { Opacity = 0.8 };
        // Each pen reuses the brush for the same state, so outline and fill match: 4 units thick
        // with rounded joins.
        selectedMouseOverPen = new System.Windows.Media.Pen(mouseOverBrush, 4d) { LineJoin = System.Windows.Media.PenLineJoin.Round };
        multiSelectedMouseOverPen = new System.Windows.Media.Pen(multipSelectedMouseOverBrush, 4d) { LineJoin = System.Windows.Media.PenLineJoin.Round };
    }

    public static System.Windows.Media.Pen GetPen(System.Windows.Media.Pen pen, SelectableItem.SelectedState state)
    {
        switch (state)
        {
            case SelectableItem.SelectedState.MouseOver:
                // Example: a MouseOver item drawn with a thin black pen gets the aqua 4-unit pen
                // instead.
                return selectedMouseOverPen;
            case SelectableItem.SelectedState.Selected:
            case SelectableItem.SelectedState.MultiSelected:
                return multiSelectedMouseOverPen;
            default:
                return pen;
        }
    }

    public static System.Windows.Media.Pen GetVisiblePen(System.Windows.Media.Pen pen, SelectableItem.SelectedState state)
    {
        switch (state)
        {
            case SelectableItem.SelectedState.Selected:
            case SelectableItem.SelectedState.MouseOver:
            case SelectableItem.SelectedState.MultiSelected:
                // In WPF drawing calls a null pen means no outline is drawn, so highlighted items
                // lose their normal outline.
                return null;
            default:
                return pen;
        }
    }

    public static System.Windows.Media.Brush GetBrush(System.Windows.Media.Brush brush, SelectableItem.SelectedState state)
    {
        switch (state)
        {
            case SelectableItem.SelectedState.MouseOver:
                return mouseOverBrush;
            case SelectableItem.SelectedState.Selected:
            case SelectableItem.SelectedState.MultiSelected:
                return multipSelectedMouseOverBrush;
            default:
                // Normal and any other state fall through to the caller's own brush unchanged.
                return brush;
        }
    }
}

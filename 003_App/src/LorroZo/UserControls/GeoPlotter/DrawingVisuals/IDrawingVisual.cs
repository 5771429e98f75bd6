/*
 * Declares callbacks for a drawing visual's selection, hover, leave and drag phases; hover and
 * drag carry DragArgs, while leave, drag start and drag end pass only the sender.
 */
namespace LorroZo.UserControls.GeoPlotter.DrawingVisuals
{
    public delegate void DrawingVisualSelectedEvent(object sender, bool selected);
    public delegate void DrawingVisualMouseOverEvent(object sender, DragArgs args);
    public delegate void DrawingVisualMouseLeaveEvent(object sender);
    public delegate void DrawingVisualStartDragEvent(object sender);
    public delegate void DrawingVisualDragEvent(object sender, DragArgs args);
    public delegate void DrawingVisualEndDragEvent(object sender);
}

using System.Windows;
using System.Windows.Media;

/// <summary>
/// Draws the node of a line being edited as a square, yellow while it is hovered or selected.
/// </summary>
public sealed class EditingPointVisual : ScreenPathVisual
{
    private readonly EditingPointViewModel _point;

    public EditingPointVisual(EditingPointViewModel point) : base(point)
    {
        _point = point;
    }

    public override void Render(App.Commands.PanelControl surface)
    {
        BeginFigures(surface);
        using (DrawingContext dc = RenderOpen())
        {
            Trace(new[] { new[] { new Point(_point.Point.Longitude, _point.Point.Latitude) } }, false);
            Point? centre = surface.GeoToScreen(_point.Point.Longitude, _point.Point.Latitude);
            if (centre.HasValue)
                dc.DrawRectangle(State == SelectableItem.SelectedState.Normal ? Brushes.Red : Brushes.Yellow, null, new Rect(centre.Value.X - 5, centre.Value.Y - 5, 10, 10));
        }
    }
}

using System.Linq;
using System.Windows;
using System.Windows.Media;
using App.Commands;
using Views;

/// <summary>
/// Draws a path of a user map in its group's line width and dashes, an area as an outline with a
/// light fill; while the path is drawn, a dashed line runs from its last point to the pointer.
/// </summary>
public sealed class UserMapPathVisual : ScreenPathVisual
{
    private static readonly Pen RubberBandPen = CreatePen(Brushes.DarkBlue, 1, 4);
    private static readonly Brush AreaFill = CreateFill();
    private readonly ItemModel _item;

    public UserMapPathVisual(ItemModel item) : base(item)
    {
        _item = item;
    }

    private static Pen CreatePen(Brush brush, double width, int dash)
    {
        var pen = new Pen(brush, width) { LineJoin = PenLineJoin.Round };
        if (dash > 0)
            pen.DashStyle = new DashStyle(new double[] { dash, dash }, 0);
        pen.Freeze();
        return pen;
    }

    private static Brush CreateFill()
    {
        var brush = new SolidColorBrush(Colors.DarkBlue) { Opacity = 0.15 };
        brush.Freeze();
        return brush;
    }

    private bool IsArea => _item.Group.IsArea || _item.editing_path.PathType == GpsDepthPath.ePathType.CustomPolygon || _item.editing_path.PathType == GpsDepthPath.ePathType.PlotPolygon;

    public override void Render(App.Commands.PanelControl surface)
    {
        BeginFigures(surface);
        using (DrawingContext dc = RenderOpen())
        {
            var points = _item.editing_path.Path.Select(p => new Point(p.GetLongitude(), p.GetLatitude())).ToList();
            var style = _item.Group.Model.AT5Style;
            Pen pen = SelectionStyles.GetPen(CreatePen(Brushes.DarkBlue, style?.LineWidth > 0 ? style.LineWidth.Value : 1, style?.DashLength ?? 0), State);
            StreamGeometry path = points.Count > 0 ? Trace(new[] { points }, IsArea) : null;
            if (path != null)
            {
                dc.DrawGeometry(null, HitPen, path);
                dc.DrawGeometry(IsArea ? SelectionStyles.GetBrush(AreaFill, State) : null, pen, path);
            }
            if (_item.DrawTo.HasValue && points.Count > 0)
            {
                Point? from = surface.GeoToScreen(points[points.Count - 1].X, points[points.Count - 1].Y);
                Point? to = surface.GeoToScreen(_item.DrawTo.Value.X, _item.DrawTo.Value.Y);
                if (from.HasValue && to.HasValue)
                    dc.DrawLine(RubberBandPen, from.Value, to.Value);
            }
        }
    }
}

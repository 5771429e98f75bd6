using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Draws one component of a vector map layer in its layer's style: a polygon with its holes, a
/// line, or a point as a dot; hovered and selected ones in the selection highlight.
/// </summary>
public sealed class VectorComponentVisual : ScreenPathVisual
{
    private const double DotRadius = 4;
    private readonly ComponentViewModel _component;

    public VectorComponentVisual(ComponentViewModel component) : base(component)
    {
        _component = component;
    }

    private static IEnumerable<Point> Geo(LorroZo.Core.Geo.Geometry.PolyLine line)
    {
        return line.Select(p => new Point(p.Longitude, p.Latitude));
    }

    public override void Render(App.Commands.PanelControl surface)
    {
        BeginFigures(surface);
        using (DrawingContext dc = RenderOpen())
        {
            Brush brush = SelectionStyles.GetBrush(_component.Brush, State);
            Pen pen = SelectionStyles.GetPen(_component.Pen, State);
            if (_component is PolygonLayer)
            {
                var polygon = ((PolygonLayer)_component).Polygon;
                StreamGeometry area = Trace(new[] { Geo(polygon.Shell) }.Concat(polygon.Holes.Select(Geo)), true);
                if (area != null)
                    dc.DrawGeometry(brush, pen, area);
            }
            else if (_component is PolyLineAsset)
            {
                StreamGeometry line = Trace(new[] { Geo(((PolyLineAsset)_component).PolyLine) }, false);
                if (line != null)
                {
                    dc.DrawGeometry(null, HitPen, line);
                    dc.DrawGeometry(null, pen, line);
                }
            }
            else if (_component is MapComponentBase && ((MapComponentBase)_component).Point != null)
            {
                var point = ((MapComponentBase)_component).Point;
                Trace(new[] { new[] { new Point(point.Longitude, point.Latitude) } }, false);
                Point? centre = surface.GeoToScreen(point.Longitude, point.Latitude);
                if (centre.HasValue)
                    dc.DrawEllipse(brush ?? pen?.Brush ?? Brushes.Black, null, centre.Value, DotRadius, DotRadius);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

/// <summary>
/// A drawing made of lines and areas given in geographic points (longitude X, latitude Y). It keeps
/// the figures it last drew in screen pixels, so the pointer hits it within a few pixels of a line
/// or inside an area.
/// </summary>
public abstract class ScreenPathVisual : DrawingVisualComponentAsset
{
    private const double HitDistance = 6;

    /// <summary>
    /// A wide stroke that can't be seen, drawn under the lines so the surface's hit test finds them.
    /// </summary>
    protected static readonly Pen HitPen = CreateHitPen();

    private readonly List<Point[]> _figures = new List<Point[]>();
    private readonly List<bool> _areas = new List<bool>();
    private App.Commands.PanelControl _surface;

    protected ScreenPathVisual(SelectableItem item) : base(item)
    {
    }

    private static Pen CreateHitPen()
    {
        var pen = new Pen(Brushes.Transparent, HitDistance * 2) { LineJoin = PenLineJoin.Round };
        pen.Freeze();
        return pen;
    }

    /// <summary>
    /// Forgets the figures of the last drawing; the ones traced next belong to this one.
    /// </summary>
    protected void BeginFigures(App.Commands.PanelControl surface)
    {
        _surface = surface;
        _figures.Clear();
        _areas.Clear();
    }

    /// <summary>
    /// The figures in screen pixels, a point dropped where it is under a pixel from the last one
    /// kept; areas are closed. Null when the surface shows no extent.
    /// </summary>
    protected StreamGeometry Trace(IEnumerable<IEnumerable<Point>> figures, bool areas)
    {
        if (_surface.CurrentExtent() == null)
            return null;
        var geometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
        using (StreamGeometryContext context = geometry.Open())
        {
            foreach (var figure in figures)
            {
                var points = new List<Point>();
                foreach (var geo in figure)
                {
                    Point? screen = _surface.GeoToScreen(geo.X, geo.Y);
                    if (!screen.HasValue)
                        continue;
                    if (points.Count > 0 && Math.Abs(points[points.Count - 1].X - screen.Value.X) < 1 && Math.Abs(points[points.Count - 1].Y - screen.Value.Y) < 1)
                        continue;
                    points.Add(screen.Value);
                }
                if (points.Count == 0)
                    continue;
                _figures.Add(points.ToArray());
                _areas.Add(areas);
                context.BeginFigure(points[0], areas, areas);
                context.PolyLineTo(points, true, true);
            }
        }
        geometry.Freeze();
        return geometry;
    }

    public override SelectableItem MouseOver(Point position)
    {
        Point? p = _surface?.GeoToScreen(position.X, position.Y);
        if (!p.HasValue)
            return null;
        // The areas count together, even-odd, so a point in a hole is outside.
        bool inside = false;
        for (int i = 0; i < _figures.Count; i++)
        {
            if (NearLine(_figures[i], p.Value, _areas[i]))
                return base.MouseOver(position);
            if (_areas[i] && Inside(_figures[i], p.Value))
                inside = !inside;
        }
        return inside ? base.MouseOver(position) : null;
    }

    private static bool NearLine(Point[] figure, Point p, bool closed)
    {
        if (figure.Length == 1)
            return (figure[0] - p).Length <= HitDistance;
        int segments = closed ? figure.Length : figure.Length - 1;
        for (int i = 0; i < segments; i++)
        {
            if (DistanceToSegment(p, figure[i], figure[(i + 1) % figure.Length]) <= HitDistance)
                return true;
        }
        return false;
    }

    private static double DistanceToSegment(Point p, Point a, Point b)
    {
        Vector ab = b - a;
        double t = ab.LengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / ab.LengthSquared));
        return (p - (a + t * ab)).Length;
    }

    private static bool Inside(Point[] figure, Point p)
    {
        bool inside = false;
        for (int i = 0, j = figure.Length - 1; i < figure.Length; j = i++)
        {
            if ((figure[i].Y > p.Y) != (figure[j].Y > p.Y) &&
                p.X < (figure[j].X - figure[i].X) * (p.Y - figure[i].Y) / (figure[j].Y - figure[i].Y) + figure[i].X)
                inside = !inside;
        }
        return inside;
    }
}

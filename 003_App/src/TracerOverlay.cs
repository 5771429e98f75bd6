/*
 * Draws a single marker circle at a stored geographic point on a map layer, when the status bar's
 * tracer option is on.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Views;

public sealed class TracerOverlay : GeographicExtentHolder
{
    /// <summary>
    /// Shared by every overlay and frozen once in the static constructor so they can't be changed.
    /// </summary>
    private static Brush EntireTravelPathBrush;
    private static Pen TravelPathPenTracer;
    private Point? positionPoints;

    static TracerOverlay()
    {
        EntireTravelPathBrush = new SolidColorBrush(Colors.Black);
        EntireTravelPathBrush.Opacity = 0.30;
        EntireTravelPathBrush.Freeze();

        TravelPathPenTracer = new Pen(Brushes.White, 1.5);
        TravelPathPenTracer.Freeze();
    }

    public TracerOverlay()
    {
    }

    public Nullable<Point> GetTracerPoint()
    {
        return positionPoints;
    }

    public void SetTracerPoint(Nullable<Point> points)
    {
        positionPoints = points;
    }

    public override void Render(App.Commands.PanelControl context)
    {
        // With no point set, nothing is opened and the previous drawing stays as it was.
        if (GetTracerPoint().HasValue)
        {
            var converted = context.GeoToScreen(GetTracerPoint().Value.X, GetTracerPoint().Value.Y);
            using (var dc = RenderOpen())
            {
                if (Views.MainViewModel.StatusBarViewModel.ShowTracer)
                {
                    // Point X goes in as the first coordinate and Y as the second; the circle has
                    // a radius of 10 in screen units.
                    dc.DrawEllipse(EntireTravelPathBrush, TravelPathPenTracer, converted.Value, 10, 10);
                }
            }
        }
    }
}

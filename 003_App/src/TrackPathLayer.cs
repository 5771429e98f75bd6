/*
 * Draws a track's depth samples as a polyline covering the time window that ends at the host's
 * Position and spans Width_ms before it. Sample order values and depths are mapped to screen
 * points through the host.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Point = System.Windows.Point;
using SelectedState = SelectableItem.SelectedState;

public sealed class TrackPathLayer : VisualAssetBase
{
    private List<DepthSample> trackPoints;
    private SelectedState selectedState;
    private readonly System.Windows.Media.Pen pen;

    public TrackPathLayer(SonarTrackControl control, List<DepthSample> _trackPoints, Brush brush = null)
        : base(control)
    {
        TrackPoints = _trackPoints;
        pen = new System.Windows.Media.Pen(brush ?? Brushes.Yellow, 2.0) { LineJoin = PenLineJoin.Round };
    }

    public List<DepthSample> TrackPoints
    {
        get { return trackPoints; }
        internal set { trackPoints = value; }
    }

    public SelectedState GetSelectedState()
    {
        return selectedState;
    }

    public void SetSelectedState(SelectedState value)
    {
        if (value != selectedState)
        {
            selectedState = value;
        }
    }

    public override void Render3()
    {
        using (var drawingContext = RenderOpen())
        {
            var start = new DepthSample(0L);
            start.SetOrder((int)(Host.Position - Host.Width_ms));
            // BinarySearch needs TrackPoints sorted under DepthSample's comparison. A negative
            // result is the complement of the insertion index, which ~ turns back into an index.
            var startIndex = TrackPoints.BinarySearch(start);

            if (startIndex < 0)
                startIndex = ~startIndex;

            var end = new DepthSample(0L);
            end.SetOrder((int)Host.Position);
            var endIndex = TrackPoints.BinarySearch(end);

            if (endIndex < 0)
                endIndex = ~endIndex;

            // Stepping back one sample lets the line start just before the window's left edge. For
            // example, with orders 0, 100, 200 and 300, Position 250 and Width_ms 100, the start
            // search gives 2, which becomes 1, and the end gives 3, so points 1 to 3 are drawn.
            startIndex = System.Math.Max(0, startIndex - 1);
            // With no samples, endIndex becomes -1, the loop adds no points and an empty geometry
            // is drawn.
            endIndex = System.Math.Min(endIndex, TrackPoints.Count - 1);

            var points = new List<Point>();

            for (var point = startIndex; point <= endIndex; ++point)
            {
                // Depth is divided by 100 before being mapped to screen space.
                points.Add(Host.FindScreenPoint(TrackPoints[point].GetOrder(), TrackPoints[point].GetDepth() / 100.0).Value);
            }

            var streamGeometry = new StreamGeometry();

            if (points.Count > 0)
            {
                using (var geometryContext = streamGeometry.Open())
                {
                    geometryContext.BeginFigure(points[0], false, false);
                    geometryContext.PolyLineTo(points, true, false);
                }
            }

            drawingContext.DrawGeometry(null, pen, streamGeometry);
            drawingContext.Close();
        }
    }
}

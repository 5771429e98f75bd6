/*
 * Draws a measuring line between two track positions, labelled with its distance and bearing.
 * Points are stored in track coordinates, and X is truncated to an int before the host maps it.
 * Render3 turns both points into screen points and rotates the drawing so the line runs
 * horizontally from the start point. It then draws a half-transparent band and the line, and
 * shortens the label until it fits the line's length. The brush and pen are static and frozen, so
 * every instance shares them.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Operations;

/// <summary>
/// Draws a measuring line with its distance and bearing over a sonar track.
/// </summary>
public sealed class MeasureLineVisual : VisualAssetBase
{
    #region Class Variables

    private static readonly Brush _backgroundBrush;
    private static readonly Pen _linePen;
    private Point _startPoint;
    private Point _endPoint;

    #endregion

    #region Constructors

    static MeasureLineVisual()
    {
        _backgroundBrush = new SolidColorBrush(Colors.Black);
        _backgroundBrush.Opacity = 0.5;
        _backgroundBrush.Freeze();
        _linePen = new Pen(Brushes.White, 2d);
        _linePen.Freeze();
    }

    public MeasureLineVisual(SonarTrackControl host, Point start, Point? end = null) : base(host)
    {
        SetStartPoint(start);
        if (end.HasValue)
        {
            SetEndPoint(end.Value);
            return;
        }
        // With no end given, the line has zero length and Render3 draws nothing until the end
        // point moves.
        SetEndPoint(start);
    }

    #endregion

    #region Methods

    public Point GetStartPoint()
    {
        return _startPoint;
    }

    public void SetStartPoint(Point point)
    {
        _startPoint = point;
    }

    public Point GetEndPoint()
    {
        return _endPoint;
    }

    public void SetEndPoint(Point point)
    {
        _endPoint = point;
    }

    private static double ToDisplayDistance(double distance)
    {
        // The distance is multiplied by 100 before it is formatted in the depth unit.
        return DepthUnitConverter.FormatDepthValue(distance * 100d, null);
    }

    /// <summary>
    /// Tries shorter and shorter prefixes, dropping one character at a time, until the measured
    /// width fits. If none fits, the one-character prefix is returned; empty text returns empty.
    /// Each try builds a FormattedText.
    /// </summary>
    public string TruncateToWidth(string text, double maxWidth)
    {
        if (maxWidth <= 0d)
        {
            return string.Empty;
        }

        string result = string.Empty;
        for (int length = text.Length; length > 0; length--)
        {
            result = text.Substring(0, length);
            FormattedText formatted = CreateLabel(result);
            if (formatted.Width <= maxWidth)
            {
                break;
            }
        }
        return result;
    }

    private static FormattedText CreateLabel(string text)
    {
        return new FormattedText(text,
            CultureInfo.GetCultureInfo(StringTable.Lookup(303955260)),
            FlowDirection.LeftToRight,
            new Typeface(new FontFamily(StringTable.Lookup(303955400)), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
            15d,
            Brushes.White);
    }

    public override void Render3()
    {
        // Nothing is drawn when either point has no screen position.
        Point? start = Host.FindScreenPoint((int)GetStartPoint().X, GetStartPoint().Y);
        Point? end = Host.FindScreenPoint((int)GetEndPoint().X, GetEndPoint().Y);
        if (!start.HasValue || !end.HasValue)
        {
            return;
        }

        using (DrawingContext context = RenderOpen())
        {
            double dx = end.Value.X - start.Value.X;
            double dy = end.Value.Y - start.Value.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);

            var startGeo = Host.GetGeoPointAt(GetStartPoint().Y, (int)GetStartPoint().X);
            var endGeo = Host.GetGeoPointAt(GetEndPoint().Y, (int)GetEndPoint().X);
            double bearing = DistanceCalculations.bearing_point_to_point_degrees(startGeo.Latitude, startGeo.Longitude, endGeo.Latitude, endGeo.Longitude);
            double distance = ToDisplayDistance(Host.MeasureDistance(start.Value, end.Value));

            // The band starts at the start point, is as wide as the line and is 30 px tall, so in
            // the rotated frame it sits along the line.
            Rect background = new Rect(start.Value, new Size(length, 30d));
            if (background.Width == 0d)
            {
                return;
            }

            // Rotate so that the label runs along the line
            double angle = Math.Atan2(dy, dx) * 180d / Math.PI;
            // Rotates about the start point; for example, dx 0 and dy 100 give 90 degrees, so the
            // horizontal band drawn from the start point lies along the line to the end point.
            context.PushTransform(new RotateTransform(angle, start.Value.X, start.Value.Y));
            context.DrawRectangle(_backgroundBrush, null, background);
            context.DrawLine(_linePen, start.Value, new Point(start.Value.X + length, start.Value.Y));

            string text = string.Format(StringTable.Lookup(303895575), distance, DepthUnitConverter.GetDepthSuffix(null), bearing);
            // Leaves 7 px of left padding, matching the label origin below.
            text = TruncateToWidth(text, length - 7d);
            FormattedText label = CreateLabel(text);
            Point origin = new Point(background.Left + 7d, background.Bottom - 25d);

            // Keep the text upright when the line points left
            if (dx < 0d)
            {
                // When the line points left, the rotation angle passes 90 degrees, so the label is
                // flipped about its own centre to read upright.
                context.PushTransform(new RotateTransform(180d, origin.X + label.Width / 2d, origin.Y + label.Height / 2d));
            }
            context.DrawText(label, origin);
            if (dx < 0d)
            {
                context.Pop();
            }
            // The pops undo the pushes in reverse order: first the optional flip, then the line
            // rotation.
            context.Pop();
        }
    }

    #endregion
}

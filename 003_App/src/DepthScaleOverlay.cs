/*
 * Draws a measuring overlay on a sonar track chart from two chart-space points, an anchor and a
 * cursor. Render3 maps both points to screen positions and draws a translucent bar across their
 * horizontal span, a vertical ruler tick and a depth label. The anchor must be set before the
 * cursor, because SetCursorPoint compares the cursor's Y sign with the anchor's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using LorroZo.Core.Geo.Display;
using Views;

public sealed class DepthScaleOverlay : VisualAssetBase
{
    private static readonly Brush LineBrush;
    private static readonly Pen LinePen;
    private static readonly Pen RulerPen;
    private static readonly Pen OutlinePen;
    private static Dictionary<eDistanceUnitsSetting, double[]> _scaleSteps;
    private Point _ptStart;
    private Point _ptEnd;

    /// <summary>
    /// Shared pens and brushes are frozen here, which makes them read-only in WPF so that every
    /// instance can share them.
    /// </summary>
    static DepthScaleOverlay()
    {
        _scaleSteps = new Dictionary<eDistanceUnitsSetting, double[]>();
        LineBrush = new SolidColorBrush(Colors.Black);
        LineBrush.Opacity = 0.5;
        LineBrush.Freeze();
        LinePen = new Pen(Brushes.White, 2);
        LinePen.Freeze();
        RulerPen = new Pen(Brushes.White, 4);
        RulerPen.Freeze();
        OutlinePen = new Pen(LineBrush, 2);
        OutlinePen.Freeze();
    }

    public DepthScaleOverlay(SonarTrackControl host, Point ptStart, Point? ptEnd = null)
        : base(host)
    {
        // The anchor is stored first because SetCursorPoint reads it. Without an end point the
        // cursor starts on the anchor, which gives a zero-width bar that Render3 does not draw.
        SetAnchorPoint(ptStart);

        if (ptEnd.HasValue)
        {
            SetCursorPoint(ptEnd.Value);
        }
        else
        {
            SetCursorPoint(ptStart);
        }
    }

    public Point GetAnchorPoint()
    {
        return _ptStart;
    }

    public void SetAnchorPoint(Point value)
    {
        _ptStart = value;
    }

    public Point GetCursorPoint()
    {
        return _ptEnd;
    }

    public void SetCursorPoint(Point value)
    {
        // Keeps the cursor on the anchor's side of Y = 0. When the signs differ, only X is taken
        // and Y becomes 0: anchor Y 5 and value (40, -3) store (40, 0). Math.Sign(0) is 0, so an
        // anchor at Y 0 pins every nonzero cursor Y to 0.
        if (Math.Sign(GetAnchorPoint().Y) == Math.Sign(value.Y))
        {
            _ptEnd = value;
        }
        else
        {
            _ptEnd.X = value.X;
            _ptEnd.Y = 0;
        }
    }

    private static double ToDisplayDepth(double val)
    {
        return DepthUnitConverter.FormatDepthValue(val*100, null);
    }

    public string FitText(string text, double width)
    {
        if (width <= 0)
            return string.Empty;
        
        // Tries the whole string, then drops one trailing character at a time until the measured
        // width fits, using the label's font. If even one character is too wide, that single
        // character is returned; an empty text returns empty.
        var ret = text.Length;

        var formattedText = string.Empty;
        while (ret > 0)
        {
            formattedText = text.Substring(0, ret);
            var ft = new FormattedText(formattedText,
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Lucida Console"), FontStyles.Normal, FontWeights.Bold,
                    FontStretches.Normal), 15,
                Brushes.White);
            if (ft.Width <= width)
                break;
            ret--;
        }

        return formattedText;
    }

    public override void Render3()
    {
        var start2 = Host.FindScreenPoint((int)GetAnchorPoint().X, GetAnchorPoint().Y);
        var end2 = Host.FindScreenPoint((int)GetCursorPoint().X, GetCursorPoint().Y);

        double ptY1, ptY2, yAxisDistance, yAxisPixelsPerMetre;
        if (start2 != null && end2 != null)
        {
            using (var drawingContext = RenderOpen())
            {
                var chart = Host as DepthProfileChart;

                // Depths are ordered by magnitude, so the smaller absolute Y is the top; both are
                // converted to pixels at the anchor's column.
                ptY1 = Math.Min(Math.Abs(GetAnchorPoint().Y), Math.Abs(GetCursorPoint().Y));
                ptY2 = Math.Max(Math.Abs(GetAnchorPoint().Y), Math.Abs(GetCursorPoint().Y));

                var pixHeight = Host.GetChannelViewModel().TrackChannel.GetTrackInterpolator().GetDepthAt((int) GetAnchorPoint().X)/100.0;    

                ptY1 = chart.DepthToPixel(ptY1, (int) GetAnchorPoint().X);
                ptY2 = chart.DepthToPixel(ptY2, (int) GetAnchorPoint().X);

                // For example, pixel depths 100 and 300 with pixHeight 6 give 200 × 6 / 300 = 4;
                // this value, times 100, is what the label shows.
                yAxisPixelsPerMetre = (ptY2 - ptY1) * (pixHeight / ptY2);

                yAxisDistance = ptY2 - ptY1;

                var rectWidth = Math.Abs(end2.Value.X - start2.Value.X);

                double xXPos;
                if (end2.Value.X > start2.Value.X)
                {
                    xXPos = start2.Value.X;
                }
                else
                {
                    xXPos = start2.Value.X - rectWidth;
                }

                // Ruler height scales the bar width by the pixel depth span: a width of 50 over a
                // span of 200, with the value 4 from above, gives 0.25 × 4 = 1 pixel. A zero span
                // gives height 0.
                var yYPos = (yAxisDistance > 0 ? rectWidth/yAxisDistance : 0)*yAxisPixelsPerMetre;


                var rect = new Rect(new Point(xXPos, start2.Value.Y), new Size(rectWidth, 30));

                if (rect.Width == 0)
                    return;

                drawingContext.DrawRectangle(LineBrush, null, rect);

                drawingContext.DrawLine(LinePen, rect.TopLeft, new Point(rect.TopLeft.X + rectWidth, rect.TopLeft.Y));

                // The tick sits 2 pixels inside the right end when the anchor Y is positive,
                // otherwise inside the left end, and rises from the bar's top edge.
                var point2X = GetAnchorPoint().Y > 0 ? xXPos + rectWidth - 2 : xXPos + 2;
                drawingContext.DrawLine(RulerPen, new Point(point2X, rect.TopLeft.Y),
                    new Point(point2X, rect.TopLeft.Y - yYPos));

                var distanceText = string.Format("{0} {1}",
                    DepthUnitConverter.FormatDepthValue(yAxisPixelsPerMetre*100, null), DepthUnitConverter.GetDepthSuffix(null));
                // The text is fitted to the width minus the 7-pixel left inset used for its
                // position.
                distanceText = FitText(distanceText, rectWidth - 7);

                var formattedText = new FormattedText(distanceText, System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface(new FontFamily("Lucida Console"), FontStyles.Normal, FontWeights.Bold,
                        FontStretches.Normal), 15,
                    Brushes.White);

                var textPos = new Point(rect.Left + 7, rect.Bottom - 25);
                drawingContext.DrawText(formattedText, textPos);
            }
        }
    }
}

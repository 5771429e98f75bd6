/*
 * Base class for depth-scale overlays on a sonar track. It provides shared frozen brushes and
 * pens, a table of allowed tick steps for each depth unit, and helpers that convert between metres
 * and display units. The static helpers read SettingsStore.DepthUnitsSetting on every call.
 * DepthUnits, by contrast, is captured once when the overlay is built. Subclasses use the bounds
 * and the anchor and end points.
 */
using LorroZo.Core.Utils;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

public abstract class DepthScaleOverlayBase : VisualAssetBase
{
    protected static Brush ShadowBrush;
    protected static Pen ThickPen;
    protected static Pen ThinPen;

    protected static Dictionary<LorroZo.eDepthUnitsSetting, double[]> TickSteps;

    static DepthScaleOverlayBase()
    {
        TickSteps = new Dictionary<LorroZo.eDepthUnitsSetting, double[]>();
        ShadowBrush = new SolidColorBrush(Colors.Black) { Opacity = 0.4 };
        // A frozen brush or pen is read-only, so one static instance can be shared by every
        // overlay and used across threads.
        ShadowBrush.Freeze();
        ThickPen = new Pen(Brushes.White, 2);
        ThickPen.Freeze();
        ThinPen = new Pen(Brushes.White, 1);
        ThinPen.Freeze();
        // The steps must be in ascending order, because GetNextTickStep returns the first step
        // larger than the spacing.
        TickSteps[LorroZo.eDepthUnitsSetting.Metric] = new double[7] { 0.5, 1, 2, 5, 10, 20, 50 };
        TickSteps[LorroZo.eDepthUnitsSetting.English] = new double[8] { 0.5, 1, 2, 5, 10, 20, 50, 100 };
    }

    protected LorroZo.eDepthUnitsSetting DepthUnits;

    protected double LeftBound = -1;

    protected double RightBound = -1;

    protected double TopBound = -1;

    protected double BottomBound = -1;

    private System.Windows.Point anchorPoint;
    private System.Windows.Point endPoint;

    protected DepthScaleOverlayBase(SonarTrackControl control) : base(control)
    {
        // This field does not follow later changes to the setting, whereas ToMetricDepth,
        // ToDisplayDepth and GetNextTickStep always do.
        this.DepthUnits = SettingsStore.DepthUnitsSetting;
    }
    public System.Windows.Point GetAnchorPoint()
    {
        return this.anchorPoint;
    }
    public void SetAnchorPoint(System.Windows.Point a)
    {
        this.anchorPoint = a;
    }
    public System.Windows.Point GetEndPoint()
    {
        return this.endPoint;
    }
    public void SetEndPoint(System.Windows.Point a)
    {
        this.endPoint = a;
    }
    protected static double ToMetricDepth(double depth)
    {
        if (SettingsStore.DepthUnitsSetting == LorroZo.eDepthUnitsSetting.Metric)
            return depth;
        return LorroZo.Core.Utils.UnitsConversion.feet_to_meters(depth);
    }

    protected static double ToDisplayDepth(double depth)
    {
        if (SettingsStore.DepthUnitsSetting == LorroZo.eDepthUnitsSetting.Metric)
            return depth;
        // The factor is feet per metre, so 10 m displays as 32.808399 ft.
        return depth * 3.2808399;
    }

    /// <summary>
    /// Example with Metric units: a spacing of 3 returns 5, and a spacing of exactly 5 returns 10
    /// because the test is strict. A spacing of 60 is above every step, so it returns the last one,
    /// 50.
    /// </summary>
    protected static double GetNextTickStep(double realspacing)
    {
        foreach (double d in TickSteps[SettingsStore.DepthUnitsSetting])
        {
            if (d > realspacing)
            {
                return d;
            }
        }
        return TickSteps[SettingsStore.DepthUnitsSetting].Last();
    }

    /// <summary>
    /// Returns the longest leading part of the string whose width, in 14-point bold Times New
    /// Roman, fits maxWidth. It measures one character shorter on each pass. An empty string gives
    /// an empty result, and if even one character is too wide, that single character is returned.
    /// </summary>
    public string FitTextToWidth(string depth, double maxWidth)
    {
        if (maxWidth <= 0)
            return string.Empty;

        int length = depth.Length;
        string text = string.Empty;
        for (; length > 0; length--)
        {
            text = depth.Substring(0, length);

            FormattedText ft = new FormattedText(text,
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface(new FontFamily("Times New Roman"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                    14,
                    Brushes.Black);

            if (ft.Width <= maxWidth)
                break;
        }
        return text;
    }
}

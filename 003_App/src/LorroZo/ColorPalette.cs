using System;
using System.Collections.Generic;
using System.Windows.Media;

/// <summary>
/// A depth palette, known by its unique identifier, that gives a colour for a depth within a
/// range. Callers pass the depth, then the deep end, then the shallow end of the range; a fixed
/// depth range, when set, replaces the caller's range.
/// </summary>
public abstract partial class ColorPalette : ViewModelBase2, ICloneable
{
    /// <summary>
    /// The brush given for a depth that no colour of the palette covers: white, as the device
    /// palette's fallback colour.
    /// </summary>
    public static readonly Brush FallbackBrush = Brushes.White;

    protected ColorPalette(string identifier)
    {
        UniqueIdentifier = identifier;
    }

    public string UniqueIdentifier { get; }

    public string FriendlyName { get; set; }

    public LorroZo.eDepthUnitsSetting Units { get; set; }

    public bool IsFixedDepth { get; set; }

    public float FixedMinDepth { get; set; }

    public float FixedMaxDepth { get; set; }

    public abstract string PaletteTypeString { get; }

    public abstract object Clone();

    public abstract Brush BrushForDepth(double depth, double maxDepth, double minDepth);

    public abstract IColourSource VectorColourForDepth(double depth, double maxDepth, double minDepth);

    /// <summary>The deep end of the range: the fixed maximum when the range is fixed.</summary>
    public float RangeMaxDepth(float maxDepth)
    {
        return IsFixedDepth ? FixedMaxDepth : maxDepth;
    }

    /// <summary>The shallow end of the range: the fixed minimum when the range is fixed.</summary>
    public float RangeMinDepth(float minDepth)
    {
        return IsFixedDepth ? FixedMinDepth : minDepth;
    }

    /// <summary>
    /// The position, from 0 to count - 1, of a depth in the range: the deep end gives 0 and the
    /// shallow end count - 1; depths outside the range take the nearer end.
    /// </summary>
    protected static double IndexInRange(double depth, double maxDepth, double minDepth, int count)
    {
        double fraction = maxDepth > minDepth ? (depth - minDepth) / (maxDepth - minDepth) : 0.0;
        fraction = Math.Max(0.0, Math.Min(1.0, fraction));
        return (1.0 - fraction) * Math.Max(0, count - 1);
    }

    /// <summary>
    /// count colours spread evenly from the start colour to the end colour, both included.
    /// </summary>
    public static IEnumerable<Color> GenInterpolated(Color startColor, Color endColor, int count)
    {
        for (int i = 0; i < count; i++)
        {
            yield return Mix(startColor, endColor, count > 1 ? i / (double)(count - 1) : 0.0);
        }
    }

    protected static Color Mix(Color from, Color to, double t)
    {
        return Color.FromArgb(
            (byte)Math.Round(from.A + (to.A - from.A) * t),
            (byte)Math.Round(from.R + (to.R - from.R) * t),
            (byte)Math.Round(from.G + (to.G - from.G) * t),
            (byte)Math.Round(from.B + (to.B - from.B) * t));
    }
}

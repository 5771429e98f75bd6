using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// The colours of a palette: its stops, the colours for depths outside a fixed range, and the
/// stops spread over an even table of colours and brushes for lookups by depth.
/// </summary>
public abstract partial class ColorPalette
{
    /// <summary>The number of entries in the interpolated colour and brush tables.</summary>
    protected const int InterpolatedCount = 256;

    private readonly List<IColouredItem> palette = new List<IColouredItem>();

    protected List<Color> _interpolatedPalette;

    protected Color[] _interpolatedBitmap;

    protected Brush[] _interpolatedBrushes;

    /// <summary>The colour stops, the deep end first.</summary>
    public List<IColouredItem> Palette => palette;

    public IColouredItem OutOfRangeMinColour { get; set; }

    public IColouredItem OutOfRangeMaxColour { get; set; }

    /// <summary>Replaces every stop and drops the interpolated tables built from the old ones.</summary>
    public virtual void set_colors(IEnumerable<IColouredItem> colors)
    {
        var items = colors.ToList();
        Palette.Clear();
        Palette.AddRange(items);
        _interpolatedPalette = null;
        _interpolatedBitmap = null;
        _interpolatedBrushes = null;
        OnPropertyChanged(nameof(BitmapPalette));
    }

    /// <summary>The stop colours spread evenly over InterpolatedCount entries.</summary>
    protected List<Color> InterpolatedPalette
    {
        get
        {
            if (_interpolatedPalette == null)
            {
                var stops = Palette.Select(c => c.Color).ToList();
                _interpolatedPalette = new List<Color>(InterpolatedCount);
                for (int i = 0; i < InterpolatedCount && stops.Count > 0; i++)
                {
                    double t = i * (stops.Count - 1) / (double)(InterpolatedCount - 1);
                    int stop = (int)t;
                    _interpolatedPalette.Add(Mix(stops[stop], stops[System.Math.Min(stop + 1, stops.Count - 1)], t - stop));
                }
            }
            return _interpolatedPalette;
        }
    }

    /// <summary>The interpolated colours as a table for bitmaps and colour lookups.</summary>
    public IList<Color> BitmapPalette => _interpolatedBitmap ?? (_interpolatedBitmap = InterpolatedPalette.ToArray());

    /// <summary>One frozen brush for each interpolated colour.</summary>
    protected Brush[] InterpolatedBrushes
    {
        get
        {
            if (_interpolatedBrushes == null)
            {
                _interpolatedBrushes = InterpolatedPalette.Select(c =>
                {
                    var brush = new SolidColorBrush(c);
                    brush.Freeze();
                    return (Brush)brush;
                }).ToArray();
            }
            return _interpolatedBrushes;
        }
    }

    /// <summary>The entry of BitmapPalette for a depth, in the fixed range when one is set.</summary>
    public double BitmapColorIndexForDepth(double depth, double maxDepth, double minDepth)
    {
        return IndexInRange(depth, RangeMaxDepth((float)maxDepth), RangeMinDepth((float)minDepth), BitmapPalette.Count);
    }

    /// <summary>
    /// The interpolated colour for a value in a range; the fixed depth range replaces the given
    /// range only when asked, so values that are no depths can be looked up too.
    /// </summary>
    public Color GetColour(double value, double maxValue, double minValue, bool useFixedDepth)
    {
        double index = useFixedDepth
            ? BitmapColorIndexForDepth(value, maxValue, minValue)
            : IndexInRange(value, maxValue, minValue, BitmapPalette.Count);
        return BitmapPalette[(int)index];
    }

    /// <summary>The stops bottom to top, deep end at the bottom, as for a depth legend.</summary>
    public Brush GradientBrush
    {
        get
        {
            var stops = new GradientStopCollection();
            for (int i = 0; i < Palette.Count; i++)
            {
                stops.Add(new GradientStop(Palette[i].Color, Palette.Count > 1 ? i / (double)(Palette.Count - 1) : 0.0));
            }
            var brush = new LinearGradientBrush(stops, new Point(0, 1), new Point(0, 0));
            brush.Freeze();
            return brush;
        }
    }

    /// <summary>
    /// A gradient along the texture's first coordinate from the shallowest depth (0) to the
    /// deepest (1), each stop placed at the depth it stands for.
    /// </summary>
    public Brush CreateGradientBrush(double minDepth, double maxDepth)
    {
        double rangeMin = RangeMinDepth((float)minDepth);
        double rangeMax = RangeMaxDepth((float)maxDepth);
        var stops = new GradientStopCollection();
        for (int i = 0; i < Palette.Count; i++)
        {
            double depth = rangeMax - (rangeMax - rangeMin) * (Palette.Count > 1 ? i / (double)(Palette.Count - 1) : 0.0);
            double offset = maxDepth > minDepth ? (depth - minDepth) / (maxDepth - minDepth) : 0.0;
            stops.Add(new GradientStop(Palette[i].Color, offset));
        }
        var brush = new LinearGradientBrush(stops, new Point(0, 0), new Point(1, 0));
        brush.Freeze();
        return brush;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

/// <summary>
/// Maps a depth onto an index into a list of colour items; shallow and deep ends come from the
/// caller's range unless fixed-depth limits apply.
/// </summary>
public sealed class LowranceColourPalette : ColorPalette
{
    private static readonly LowranceColourItem _fallbackColour = new LowranceColourItem(15);

    public LowranceColourPalette(string PaletteTypeString) : base(PaletteTypeString) { }

    public LowranceColourPalette(IEnumerable<IColouredItem> col, string n) : base(n)
    {
        set_colors(col);
    }

    public LowranceColourPalette(IEnumerable<int> LowranceColors, string n) : base(n)
    {
        _SetLowranceColors(LowranceColors);
    }

    public override string PaletteTypeString { get { return "Shaded Relief"; } }

    public override object Clone()
    {
        return new LowranceColourPalette((IEnumerable<IColouredItem>)Palette, UniqueIdentifier)
        {
            Units = this.Units,
            FriendlyName = this.FriendlyName,
            IsFixedDepth = this.IsFixedDepth,
            FixedMinDepth = this.FixedMinDepth,
            FixedMaxDepth = this.FixedMaxDepth,
            OutOfRangeMinColour = this.OutOfRangeMinColour?.Clone() as LowranceColorItem,
            OutOfRangeMaxColour = this.OutOfRangeMaxColour?.Clone() as LowranceColorItem
        };
    }

    private void _SetLowranceColors(IEnumerable<int> LowranceColors)
    {
        Palette.Clear();
        // Codes that the device colour table does not hold are dropped, so the palette can end up
        // shorter than the input list.
        foreach (var lc in LowranceColors.Select(x => LorroZo.ui.dialogs.LowranceColorSelectViewModel.GetColorById(x)).Where(x => x != null))
        {
            Palette.Add(new LowranceColorItem(lc));
        }
    }

    private IColouredItem _ColorForDepth(double currDepth, double minDepth, double maxDepth)
    {
        // A zero-width range would divide by zero below; null makes callers use their fallback
        // brush or colour.
        if (Math.Abs(maxDepth - minDepth) < 0.000001) { return null; }
        if (IsFixedDepth && currDepth < FixedMinDepth && OutOfRangeMinColour != null) { return OutOfRangeMinColour; }
        if (IsFixedDepth && currDepth > FixedMaxDepth && OutOfRangeMaxColour != null) { return OutOfRangeMaxColour; }

        // Callers pass the deep end first, so minDepth holds the deep end and maxDepth the shallow
        // one; a fixed range replaces them before scaling.
        minDepth = RangeMaxDepth((float)minDepth);
        maxDepth = RangeMinDepth((float)maxDepth);

        // Maps minDepth (the deep end) to index 0 and maxDepth to the last index; e.g. ends 0 and
        // 10, depth 5 with 11 colours gives (1 - 0.5) * 10 = 5.
        int ci = (int)((1.0 - (currDepth - maxDepth) / (minDepth - maxDepth)) * (this.Palette.Count - 1));
        // Depths outside the range clamp to the first or last colour instead of indexing out of
        // bounds.
        ci = Math.Max(0, Math.Min(ci, this.Palette.Count - 1));
        return this.Palette[ci];
    }

    public override Brush BrushForDepth(double currDepth, double minDepth, double maxDepth)
    {
        var col = _ColorForDepth(currDepth, minDepth, maxDepth);

        return col?.CreateBrush() ?? ColorPalette.FallbackBrush;
    }

    public override IColourSource VectorColourForDepth(double currDepth, double minDepth, double maxDepth)
    {
        var col = _ColorForDepth(currDepth, minDepth, maxDepth);

        return col?.GetStyle() ?? _fallbackColour;
    }
}

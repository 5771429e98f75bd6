/*
 * Line and fill style that can fall back to a parent style for its width, fill and outline, and
 * converts to and from key/value string pairs. Each getter looks at this style first and then at
 * the direct parent only, so no ancestor beyond the parent is searched. PropertyKeys, FromPairs
 * and ToPairs use the same three looked-up keys, so they must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public sealed class LineStyle2 : ICloneable
{
    /// <summary>
    /// Shared by every instance and handed out as-is by GetPropertyKeys, not copied.
    /// </summary>
    private static readonly List<string> PropertyKeys;

    private LineStyle2 parent;
    private IColourSource ownOutline;
    private IColourSource ownFill;
    private int? borderColor;

    static LineStyle2()
    {
        PropertyKeys = new List<string>
        {
            StringTable.Lookup(303923277),
            StringTable.Lookup(303923310),
            StringTable.Lookup(303923211)
        };
    }

    public LineStyle2(LineStyle2 parent = null)
    {
        SetParent(parent);
    }

    public LineStyle2 GetParent()
    {
        return parent;
    }

    public void SetParent(LineStyle2 value)
    {
        parent = value;
    }

    /// <summary>
    /// Returns this style's own width, or else the parent's own LineWidth. A grandparent's width is
    /// never consulted, and null means neither level set one.
    /// </summary>
    public int? GetLineWidth()
    {
        if (LineWidth.HasValue)
            return LineWidth;

        var styleParent = GetParent();
        if (styleParent == null)
            return null;

        return styleParent.LineWidth;
    }

    /// <summary>
    /// Uses the same one-level fallback as GetLineWidth: it takes the parent's own fill, not the
    /// parent's resolved fill, so a fill set two levels up is not seen.
    /// </summary>
    public IColourSource GetFillStyle()
    {
        var fill = GetOwnFill();
        if (fill == null)
        {
            var styleParent = GetParent();
            if (styleParent == null)
                return null;

            fill = styleParent.GetOwnFill();
        }

        return fill;
    }

    /// <summary>
    /// Mirrors GetFillStyle for the outline colour source.
    /// </summary>
    public IColourSource GetOutlineStyle()
    {
        var outline = GetOwnOutline();
        if (outline == null)
        {
            var styleParent = GetParent();
            if (styleParent == null)
                return null;

            outline = styleParent.GetOwnOutline();
        }

        return outline;
    }

    public int? LineWidth { get; set; }

    public int? LineOpacity { get; set; }

    public int? FillOpacity { get; set; }

    public int? DashLength { get; set; }

    public int? MarkerSize { get; set; }

    public int? GetBorderColor()
    {
        return borderColor;
    }

    public void SetBorderColor(int? value)
    {
        borderColor = value;
    }

    public IColourSource GetOwnOutline()
    {
        return ownOutline;
    }

    public void SetOwnOutline(IColourSource value)
    {
        ownOutline = value;
    }

    public IColourSource GetOwnFill()
    {
        return ownFill;
    }

    public void SetOwnFill(IColourSource value)
    {
        ownFill = value;
    }

    /// <summary>
    /// Shares the parent reference, copies LineWidth, and clones the own outline and fill through
    /// their Clone. Opacities, dash length, marker size and border colour are left null on the
    /// copy.
    /// </summary>
    public LineStyle2 CloneStyle()
    {
        var clone = new LineStyle2(null);
        clone.SetParent(GetParent());
        clone.LineWidth = LineWidth;
        clone.SetOwnOutline(GetOwnOutline()?.Clone());
        clone.SetOwnFill(GetOwnFill()?.Clone());
        return clone;
    }

    object ICloneable.Clone()
    {
        return CloneStyle();
    }

    public static List<string> GetPropertyKeys()
    {
        return PropertyKeys;
    }

    /// <summary>
    /// Builds a parentless style. Null pairs give an empty style, unknown keys are skipped, and a
    /// repeated key keeps its last value. A width that is not an invariant-culture integer makes
    /// int.Parse throw.
    /// </summary>
    public static LineStyle2 FromPairs(IEnumerable<Tuple<string, string>> pairs)
    {
        var style = new LineStyle2(null);
        if (pairs != null)
        {
            foreach (var pair in pairs)
            {
                var key = pair.Item1;
                if (key == StringTable.Lookup(303923277))
                    style.SetOwnFill(AssetReferenceParser.ParseReference(pair.Item2));
                else if (key == StringTable.Lookup(303923310))
                    style.SetOwnOutline(AssetReferenceParser.ParseReference(pair.Item2));
                else if (key == StringTable.Lookup(303923211))
                    style.LineWidth = int.Parse(pair.Item2, CultureInfo.InvariantCulture);
            }
        }

        return style;
    }

    /// <summary>
    /// Writes only values set on this style itself, in fill, outline, width order, so inherited
    /// parent values are not written; the width uses invariant culture to match FromPairs.
    /// </summary>
    public List<Tuple<string, string>> ToPairs()
    {
        var pairs = new List<Tuple<string, string>>();

        if (GetOwnFill() != null)
            pairs.Add(new Tuple<string, string>(StringTable.Lookup(303923277), GetOwnFill().ToString()));

        if (GetOwnOutline() != null)
            pairs.Add(new Tuple<string, string>(StringTable.Lookup(303923310), GetOwnOutline().ToString()));

        if (LineWidth.HasValue)
            pairs.Add(new Tuple<string, string>(StringTable.Lookup(303923211), LineWidth.Value.ToString(CultureInfo.InvariantCulture)));

        return pairs;
    }
}

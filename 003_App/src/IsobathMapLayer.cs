/*
 * Map layer of isobaths that keeps one colour per depth value in ColourCache. UpdateColours
 * recomputes the depth range over all items and refills the cache from the selected palette. It
 * runs after the first constructor, whenever the SelectedPalette property is set, and after every
 * add, remove or clear hook. SerializationAttributes writes the palette, contour step, units and
 * label settings, and the attributes constructor parses the same four keys back.
 */
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public sealed class IsobathMapLayer : ComponentList<Isobath>
{
    /// <summary>
    /// Only read through GetContourStep, which Clone and SerializationAttributes use; colouring
    /// does not read it.
    /// </summary>
    private float contourStep;
    private LorroZo.eDepthUnitsSetting units;
    private ColorPalette selectedPalette;
    /// <summary>
    /// Keyed by each isobath's DepthMm value, so isobaths sharing that value share one entry. Entries
    /// are null while no palette is set.
    /// </summary>
    public readonly Dictionary<float, IColourSource> ColourCache;
    /// <summary>
    /// Depth range over the current items, recomputed by UpdateColours. With no items they keep the
    /// Aggregate seeds: Double.MaxValue for the minimum and Double.MinValue for the maximum.
    /// </summary>
    private double minDisplayDepth;
    private double maxDisplayDepth;
    private bool showLabels = true;
    public IsobathMapLayer(LineStyle2 style, string name, MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<Isobath> items = null, bool isVisible = true, float opacity = 1)
        : base(style, name, type, isGenerated, items, isVisible, opacity)
    {
        ColourCache = new Dictionary<float, IColourSource>();
        UpdateColours();
    }

    /// <summary>
    /// Unknown keys are ignored, and a malformed units, step or labels value makes its parse throw.
    /// The palette goes straight to the field, and UpdateColours runs once after all attributes are read.
    /// </summary>
    public IsobathMapLayer(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<Isobath> items = null, bool isVisible = true, float opacity = 1)
        : base(attributes, name, type, isGenerated, items, isVisible, opacity)
    {
        ColourCache = new Dictionary<float, IColourSource>();
        if (attributes == null)
        {
            return;
        }
        foreach (Tuple<string, string> ld in attributes)
        {
            if (ld.Item1 == StringTable.Lookup(303924576))
            {
                selectedPalette = PaletteFactory.FindPalette(ld.Item2, PaletteFactory.DefaultPalette().UniqueIdentifier);
            }
            if (ld.Item1 == StringTable.Lookup(303924482))
            {
                // Enum.Parse matches names case-sensitively, which is the form Units.ToString
                // writes on save.
                Units = (LorroZo.eDepthUnitsSetting)Enum.Parse(typeof(LorroZo.eDepthUnitsSetting), ld.Item2);
            }
            if (ld.Item1 == StringTable.Lookup(303924526))
            {
                // Invariant culture matches the writer, so a step of 0.5 round-trips as "0.5"
                // under any locale.
                SetContourStep(Single.Parse(ld.Item2, CultureInfo.InvariantCulture));
            }
            if (ld.Item1 == StringTable.Lookup(303924681))
            {
                // Boolean.Parse accepts the "True" and "False" text that ToString writes, in any
                // letter case.
                SetShowLabels(Boolean.Parse(ld.Item2));
            }
        }
        UpdateColours();
    }
    public float GetContourStep()
    {
        return contourStep;
    }
    public void SetContourStep(float step)
    {
        contourStep = step;
    }
    public LorroZo.eDepthUnitsSetting Units
    {
        get
        {
            return units;
        }
        set
        {
            units = value;
        }
    }
    public ColorPalette SelectedPalette
    {
        get
        {
            return selectedPalette;
        }
        set
        {
            selectedPalette = value;
            UpdateColours();
        }
    }
    public override Object Clone()
    {
        LineStyle2 newDatabase = Attributes?.CloneStyle();
        String name = Name;
        MapLayer.eProjectMapLayerType type = Type;
        Boolean locked = IsGenerated;
        List<Isobath> list = GetItems();
        // A null item list stays null instead of being passed to CloneObject.Clone.
        List<Isobath> clonedList = (list == null) ? null : DevComponents.WPF.Controls.CloneObject.Clone(list);

        IsobathMapLayer isobathLayer = new IsobathMapLayer(newDatabase, name, type, locked, clonedList, IsVisible, Opacity) { Id = Id, ColourScheme = ColourScheme };
        isobathLayer.SetContourStep(GetContourStep());
        isobathLayer.Units = Units;
        // Setting the property, not the field, runs UpdateColours, so the clone's cache is filled
        // from its own items.
        isobathLayer.SelectedPalette = SelectedPalette;
        return isobathLayer;
    }

    public override IEnumerable<string> SerializationAttributeStrings()
    {
        // Lists this layer's four keys ahead of the base class keys.
        List<string> a = new List<string>() { StringTable.Lookup(303924576), StringTable.Lookup(303924526), StringTable.Lookup(303924482), StringTable.Lookup(303924681) };
        a.AddRange(base.SerializationAttributeStrings());
        return (a);
    }

    public override IEnumerable<Tuple<string, string>> SerializationAttributes()
    {
        var items = new List<Tuple<string, string>>();
        items.AddRange(base.SerializationAttributes());
        // Without a palette the key is left out. Reloading then leaves the palette null, and every
        // cache entry is null.
        if (SelectedPalette != null)
        {
            items.Add(new Tuple<string, string>(StringTable.Lookup(303924576), SelectedPalette.UniqueIdentifier));
        }
        items.Add(new Tuple<string, string>(StringTable.Lookup(303924526), GetContourStep().ToString((CultureInfo.InvariantCulture))));
        items.Add(new Tuple<string, string>(StringTable.Lookup(303924482), Units.ToString()));
        items.Add(new Tuple<string, string>(StringTable.Lookup(303924681), GetShowLabels().ToString()));
        return (items);
    }
    public double MinDisplayDepth
    {
        get
        {
            return minDisplayDepth;
        }
        private set
        {
            minDisplayDepth = value;
        }
    }
    public double MaxDisplayDepth
    {
        get
        {
            return maxDisplayDepth;
        }
        private set
        {
            maxDisplayDepth = value;
        }
    }
    public Boolean GetShowLabels()
    {
        return (showLabels);
    }
    public void SetShowLabels(Boolean show)
    {
        showLabels = show;
    }
    private void UpdateColours()
    {
        // Both bounds are computed before the cache is refilled, because every palette lookup
        // takes them as arguments.
        MaxDisplayDepth = GetItems().Aggregate(Double.MinValue, (ls, a) => (Math.Max(ls, a.DepthToMm)));
        MinDisplayDepth = GetItems().Aggregate(Double.MaxValue, (ls, a) => (Math.Min(ls, a.DepthMm)));
        ColourCache.Clear();
        foreach (Isobath ld in GetItems())
        {
            // Isobaths with equal DepthMm pass identical arguments, so a repeated write stores the
            // same colour. With no palette, the ?. stores null.
            ColourCache[ld.DepthMm] = SelectedPalette?.VectorColourForDepth(ld.DepthMm, MaxDisplayDepth, MinDisplayDepth);
        }
    }
    public override void OnItemAdded(Isobath a)
    {
        // Each hook lets the base class apply the change first, so UpdateColours sees the updated
        // item list. Every single change rebuilds the whole cache.
        base.OnItemAdded(a);
        UpdateColours();
    }
    public override void OnItemsAdded(IEnumerable<Isobath> a)
    {
        base.OnItemsAdded(a);
        UpdateColours();
    }
    public override void OnItemRemoved(Isobath a)
    {
        base.OnItemRemoved(a);
        UpdateColours();
    }
    public override void OnItemsRemoved(IEnumerable<Isobath> a)
    {
        base.OnItemsRemoved(a);
        UpdateColours();
    }
    public override void OnCleared()
    {
        base.OnCleared();
        UpdateColours();
    }
    /// <summary>
    /// Returns null when no palette is set or the isobath's DepthMm value was absent at the last
    /// rebuild.
    /// </summary>
    public IColourSource GetColour(Isobath a)
    {
        IColourSource b = null;
        // TryGetValue leaves b null when the key is missing.
        ColourCache.TryGetValue(a.DepthMm, out b);
        return b;
    }
    public override VectorMapLayerComponent CreateComponent()
    {
        // Builds a new isobath with an empty outline, a LineStyle2 built from this layer's
        // Attributes, and zero for both numeric arguments.
        return new Isobath(new LorroZo.Core.Geo.Geometry.Polygon(new LorroZo.Core.Geo.Geometry.PolyLine((IEnumerable<LorroZo.Core.Geo.Geometry.Point>)null), null), new LineStyle2(Attributes), 0, 0);
    }
}

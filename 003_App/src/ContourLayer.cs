/*
 * Holds a layer's contour lines together with its label settings: whether labels are drawn, font
 * size, depth units and a label separation value. One constructor takes a line style and turns
 * labels on only for major-contour layers, with a font size of 20. The other reads the same four
 * keys that SerializationAttributes writes, so a saved layer can be rebuilt from its key/value
 * table. Clone copies the items and the settings and keeps the same Id. CreateComponent makes an
 * empty contour styled from the layer's attributes.
 */
using DevComponents.WPF.Controls;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;
using System.Globalization;

public sealed class ContourLayer : ComponentList<Contour>
{
    private float labelScale;
    private LorroZo.eDepthUnitsSetting units;
    private bool showLabels;
    private int fontSize;

    public ContourLayer(LineStyle2 cs, string name, MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<Contour> data = null, bool isVisible = true) : base(cs, name, type, isGenerated, data, isVisible, 1f)
    {
        this.ShowLabels = (type == MapLayer.eProjectMapLayerType.MajorContour);
        this.FontSize = 20;
    }

    /// <summary>
    /// Unlike the style constructor, this one sets no defaults, so any key missing from the table
    /// leaves its field at the type default: labels off, font size 0, label scale 0 and the enum's
    /// zero value for units.
    /// </summary>
    public ContourLayer(IEnumerable<Tuple<string, string>> table, string name, MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<Contour> data = null, bool isVisible = true) : base(table, name, type, isGenerated, data, isVisible, 1f)
    {
        if (table == null)
        {
            return;
        }

        // Keys are matched exactly and case-sensitively, and unknown keys are ignored. If a key
        // appears twice, the later value overwrites the earlier one.
        foreach (var kvp in table)
        {
            if (kvp.Item1 == "DrawLabels")
            {
                // bool.Parse, int.Parse, Enum.Parse and float.Parse throw on malformed values.
                this.ShowLabels = bool.Parse(kvp.Item2);
            }
            if (kvp.Item1 == "FontSize")
            {
                this.FontSize = int.Parse(kvp.Item2);
            }
            if (kvp.Item1 == "Units")
            {
                // Reads the enum name in the form written by Units.ToString() in
                // SerializationAttributes. This overload of Enum.Parse is case-sensitive.
                this.Units = (LorroZo.eDepthUnitsSetting)Enum.Parse(typeof(LorroZo.eDepthUnitsSetting), kvp.Item2);
            }
            if (kvp.Item1 == "LabelSeparation")
            {
                // Invariant culture matches the writer in SerializationAttributes, so "1.5" reads
                // back as 1.5 even where the current culture uses a comma for decimals.
                this.SetLabelScale(float.Parse(kvp.Item2, CultureInfo.InvariantCulture));
            }
        }
    }

    public float GetLabelScale()
    {
        return this.labelScale;
    }

    public void SetLabelScale(float a)
    {
        this.labelScale = a;
    }

    public LorroZo.eDepthUnitsSetting Units
    {
        get { return this.units; }
        set
        {
            this.units = value;
        }
    }

    public bool ShowLabels
    {
        get { return this.showLabels; }
        set { this.showLabels = value; }
    }

    public int FontSize
    {
        get { return this.fontSize; }
        set { this.fontSize = value; }
    }

    public override object Clone()
    {
        var items = this.GetItems();
        // A null style is passed through as null, and a null item list stays null instead of being
        // cloned.
        var newObject = new ContourLayer(this.Attributes?.CloneStyle(), this.Name, this.Type, this.IsGenerated, items == null ? null : CloneObject.Clone(items), this.IsVisible);
        // The clone keeps the source's Id, so both objects refer to the same stored layer.
        newObject.Id = this.Id;
        newObject.ColourScheme = this.ColourScheme;
        // Overrides the value the constructor derived from the layer type, so a minor-contour
        // layer with labels turned on keeps them on.
        newObject.ShowLabels = this.ShowLabels;
        newObject.FontSize = this.FontSize;
        newObject.SetLabelScale(this.GetLabelScale());
        newObject.Units = this.Units;
        return newObject;
    }

    public override IEnumerable<string> SerializationAttributeStrings()
    {
        List<string> a = new List<string>
        {
            "DrawLabels",
            "FontSize",
            "LabelSeparation",
            "Units",
        };
        // This layer's own keys come first, then the base class keys.
        a.AddRange(base.SerializationAttributeStrings());

        return a;
    }

    public override IEnumerable<Tuple<string, string>> SerializationAttributes()
    {
        var value = new List<Tuple<string, string>>();
        value.AddRange(base.SerializationAttributes());
        // bool.ToString gives "True" or "False", which bool.Parse in the table constructor reads
        // back.
        value.Add(new Tuple<string, string>("DrawLabels", this.ShowLabels.ToString()));
        value.Add(new Tuple<string, string>("FontSize", this.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        value.Add(new Tuple<string, string>("LabelSeparation", this.GetLabelScale().ToString(System.Globalization.CultureInfo.InvariantCulture)));
        value.Add(new Tuple<string, string>("Units", this.Units.ToString()));
        return value;
    }
    /// <summary>
    /// The polyline starts with no points, and the style is a new LineStyle2 built from this
    /// layer's attributes.
    /// </summary>
    public override VectorMapLayerComponent CreateComponent() { return new Contour(new PolyLine((IEnumerable<LorroZo.Core.Geo.Geometry.Point>)null), new LineStyle2(this.Attributes), 0.0f); }
}

/*
 * Base for vector map layers that carry a LineStyle2 style alongside the MapLayer settings, with
 * subclasses saying how to create their component. The style is fixed at construction, either
 * given directly or built from key/value pairs, and serialisation lists the style's keys and pairs
 * before the base layer's.
 */
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;

public abstract class VectorLayerBase : MapLayer
{
    public readonly LineStyle2 Attributes;

    public abstract VectorMapLayerComponent CreateComponent();

    protected VectorLayerBase(LineStyle2 attributes, string name, MapLayer.eProjectMapLayerType layerType, bool visible, bool editable, float opacity)
        : base(name, layerType, visible, editable, opacity)
    {
        Attributes = attributes;
    }

    protected VectorLayerBase(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType layerType, bool visible, bool editable, float opacity)
        : base(name, layerType, visible, editable, opacity)
    {
        // Stored pairs are turned into a style object once, at construction.
        Attributes = LineStyle2.FromPairs(attributes);
    }

    public override IEnumerable<string> SerializationAttributeStrings()
    {
        List<string> keys = new List<string>(LineStyle2.GetPropertyKeys());
        keys.AddRange(base.SerializationAttributeStrings());
        return keys;
    }

    public override IEnumerable<Tuple<string, string>> SerializationAttributes()
    {
        // A null style contributes no pairs, leaving only the base layer's.
        List<Tuple<string, string>> pairs = Attributes == null
            ? new List<Tuple<string, string>>()
            : new List<Tuple<string, string>>(Attributes.ToPairs());
        pairs.AddRange(base.SerializationAttributes());
        return pairs;
    }
}

/*
 * Map layer that shows a BackgroundImage and stores its state as name-value string pairs.
 * SerializationAttributes writes the image id, clip flag and reference id ahead of the base
 * attributes, and the attribute constructor reads them back, resolving the image id against loaded
 * records. All numbers are written and parsed with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

public sealed class ImageMapLayer : MapLayer
{
    private const int ImageIdKey = 303924450;
    private const int ReferenceIdKey = 303924366;
    private const int ClipToLayerKey = 303924396;

    /// <summary>
    /// Built once in the static constructor from the three lookup keys, matching the names read and
    /// written below.
    /// </summary>
    private static readonly List<string> AttributeNames;

    /// <summary>
    /// Stays -1 when no reference id attribute is read.
    /// </summary>
    private long _referenceId = -1L;

    static ImageMapLayer()
    {
        AttributeNames = new List<string>
        {
            StringTable.Lookup(ImageIdKey),
            StringTable.Lookup(ReferenceIdKey),
            StringTable.Lookup(ClipToLayerKey)
        };
    }

    public ImageMapLayer(string name, BackgroundImage image, bool isVisible, float opacity)
        : base(name, MapLayer.eProjectMapLayerType.Image, false, isVisible, opacity)
    {
        Image = image;
    }

    public ImageMapLayer(IEnumerable<Tuple<string, string>> attributes, string name, bool isVisible, float opacity, Dictionary<Type, List<NamedRecord>> records)
        : base(name, MapLayer.eProjectMapLayerType.Image, false, isVisible, opacity)
    {
        // With null attributes the layer keeps its defaults: no image, clip off, reference id -1.
        if (attributes == null)
            return;

        foreach (var attribute in attributes)
        {
            if (attribute.Item1 == StringTable.Lookup(ImageIdKey))
            {
                // long.Parse throws on text that is not a whole number, which ends construction.
                long imageId = long.Parse(attribute.Item2, CultureInfo.InvariantCulture);
                NamedRecord record = null;
                if (records != null)
                {
                    // The Dictionary indexer throws KeyNotFoundException if the records hold no
                    // BackgroundImage entry.
                    var images = records[typeof(BackgroundImage)];
                    if (images != null)
                        record = images.FirstOrDefault(r => r.Id == imageId);
                }
                // An id with no matching record leaves Image null rather than failing.
                if (record != null)
                    Image = (BackgroundImage)record;
            }
            if (attribute.Item1 == StringTable.Lookup(ReferenceIdKey))
            {
                SetReferenceId(long.Parse(attribute.Item2, CultureInfo.InvariantCulture));
            }
            if (attribute.Item1 == StringTable.Lookup(ClipToLayerKey))
            {
                // bool.Parse accepts True or False in any letter case, which matches what
                // ClipToLayer.ToString writes.
                ClipToLayer = bool.Parse(attribute.Item2);
            }
        }
    }

    public override IEnumerable<string> SerializationAttributeStrings()
    {
        // Copies the static list so callers cannot change the shared one.
        var attributeNames = new List<string>(AttributeNames);
        attributeNames.AddRange(base.SerializationAttributeStrings());
        return attributeNames;
    }

    public override IEnumerable<Tuple<string, string>> SerializationAttributes()
    {
        var attributes = new List<Tuple<string, string>>();
        // The image id is left out when Image is null, so a reload gives a layer with no image.
        if (Image != null)
            attributes.Add(new Tuple<string, string>(StringTable.Lookup(ImageIdKey), Image.Id.ToString(CultureInfo.InvariantCulture)));
        attributes.Add(new Tuple<string, string>(StringTable.Lookup(ClipToLayerKey), ClipToLayer.ToString(CultureInfo.InvariantCulture)));
        attributes.Add(new Tuple<string, string>(StringTable.Lookup(ReferenceIdKey), GetReferenceId().ToString(CultureInfo.InvariantCulture)));
        attributes.AddRange(base.SerializationAttributes());
        return attributes;
    }

    public bool ClipToLayer { get; set; }

    public long GetReferenceId()
    {
        return _referenceId;
    }

    public void SetReferenceId(long value)
    {
        _referenceId = value;
    }

    public BackgroundImage Image { get; set; }

    /// <summary>
    /// Null when no image is set.
    /// </summary>
    public override GeographicExtent Extent => Image?.Extent;

    public override IEnumerable<VectorMapLayerComponent> MapLayerComponents => null;

    public override object Clone()
    {
        // The clone shares the same Image object and copies Id, clip flag and reference id.
        var clone = new ImageMapLayer(Name, Image, IsVisible, Opacity) { Id = Id, ClipToLayer = ClipToLayer };
        clone.SetReferenceId(GetReferenceId());
        return clone;
    }
}

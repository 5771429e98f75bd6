/*
 * Pairs a DotSpatial feature type with a list of LayerDataImporter items through plain getters and
 * setters, without checking either value.
 */
using DotSpatial.Topology;
using System.Collections.Generic;

public sealed class FeatureSetDescriptor
{
    private FeatureType _featureType;
    private List<LayerDataImporter> _features;

    public FeatureType GetFeatureType() { return _featureType; }
    public void SetFeatureType(FeatureType value) { _featureType = value; }
    public List<LayerDataImporter> GetFeatures() { return _features; }
    public void SetFeatures(List<LayerDataImporter> value) { _features = value; }
}

/*
 * Converts each feature's geometry into plain polylines with a default line style, discarding null
 * lines. The base gets a null converter, and no attribute values are read.
 */
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using LorroZo.Models.ProjectLayers;

public sealed class PolyLineLayerBuilder : VectorLayerConverter
{
    public PolyLineLayerBuilder() : base(null)
    {
    }

    public override IEnumerable<VectorMapLayerComponent> ConvertFeatures(IFeatureSet features)
    {
        var components = new List<PolyLineMapLayerComponent>();
        foreach (IFeature feature in features.Features)
        {
            // The projection comes from casting the feature set to IReproject; a set that lacks it
            // throws InvalidCastException.
            components.AddRange(ToPolyLines(feature.BasicGeometry, ((IReproject)features).Projection)
                .Where(line => line != null)
                .Select(line => new PolyLineMapLayerComponent(line, new LineStyle2(null))));
        }
        return components;
    }
}

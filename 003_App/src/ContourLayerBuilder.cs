/*
 * Turns each feature of a feature set into contour lines, each tagged with a float read from the
 * chosen data column. Line conversion and value reading come from the base class; null lines are
 * dropped and every line gets a default style.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using LorroZo.Models.ProjectLayers;

public sealed class ContourLayerBuilder : VectorLayerConverter
{
    private readonly DataColumn _valueColumn;

    public ContourLayerBuilder(DepthUnitConverter2 converter, DataColumn valueColumn) : base(converter)
    {
        _valueColumn = valueColumn;
    }

    public override IEnumerable<VectorMapLayerComponent> ConvertFeatures(IFeatureSet features)
    {
        var contours = new List<Contour>();
        foreach (IFeature feature in features.Features)
        {
            // The projection is taken by casting the feature set to IReproject, so a set without
            // it throws InvalidCastException; all lines from one feature share that feature's
            // value.
            contours.AddRange(ToPolyLines(feature.BasicGeometry, ((IReproject)features).Projection)
                .Where(line => line != null)
                .Select(line => new Contour(line, new LineStyle2(null), ReadFloatValue(feature.DataRow, _valueColumn))));
        }
        return contours;
    }
}

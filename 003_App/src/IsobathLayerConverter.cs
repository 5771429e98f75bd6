/*
 * Turns each feature of a feature set into Isobath components. Each feature's depth and isobath
 * depth are read from two configured data columns, and its geometry is converted to polygons in
 * the layer's projection. A feature whose values or geometry throw while converting is skipped
 * without notice, so the result can hold fewer items than there are features.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

public sealed class IsobathLayerConverter : VectorLayerConverter
{
    private readonly DataColumn _depthColumn;
    private readonly DataColumn _isoDepthColumn;

    public IsobathLayerConverter(DepthUnitConverter2 converter, DataColumn depthColumn, DataColumn isoDepthColumn) : base(converter)
    {
        _depthColumn = depthColumn;
        _isoDepthColumn = isoDepthColumn;
    }

    public override IEnumerable<VectorMapLayerComponent> ConvertFeatures(IFeatureSet layerData)
    {
        var isobaths = new List<Isobath>();
        foreach (IFeature feat in layerData.Features)
        {
            try
            {
                float depth = ReadFloatValue(feat.DataRow, _depthColumn);
                float isodepth = ReadFloatValue(feat.DataRow, _isoDepthColumn);
                List<Polygon> polygons = ToPolygons(feat.BasicGeometry, layerData.Projection);
                // Null polygons are dropped, and every remaining polygon of one feature shares the
                // same two depths.
                isobaths.AddRange(polygons
                    .Where(polygon => polygon != null)
                    .Select(polygon => new Isobath(polygon, new LineStyle2(null), isodepth, depth)));
            }
            catch (Exception)
            {
            }
        }

        return isobaths;
    }
}

/*
 * Exports a vector map layer as a shapefile by turning each layer component into one feature of
 * the feature set held by the base ShapefileWriter, then saving that set once. For each feature,
 * WriteFile runs every importer from the base's Source, and the importers fill in the attribute
 * row. Only polygon and polyline components can be converted; any other kind stops the export with
 * an exception.
 */
using System;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;
using LorroZo.FileHandling.Shapefile;
using LorroZo.Models.ProjectLayers;
using Polygon = LorroZo.Core.Geo.Geometry.Polygon;
using PolyLine = LorroZo.Core.Geo.Geometry.PolyLine;

/// <summary>
///     Writes the components of a vector map layer to a shapefile.
/// </summary>
public sealed class ShapefileExporter : ShapefileWriter
{
    private readonly VectorLayerBase _layer;

    public ShapefileExporter(VectorLayerBase layer, FeatureSetDescriptor descriptor, ProjectionInfo proj_info = null)
        : base(descriptor, proj_info)
    {
        _layer = layer;
    }

    /// <summary>
    ///     Save the layer's components to the given file name.
    /// </summary>
    /// <param name="filename"></param>
    public override void WriteFile(string filename)
    {
        foreach (VectorMapLayerComponent component in _layer.MapLayerComponents)
        {
            IBasicGeometry geometry = ToGeometry(component);
            if (geometry != null)
            {
                // Each component becomes a feature first, so its DataRow exists before the
                // importers write attributes into it. The BeginEdit/EndEdit pair groups all
                // importers' writes into one edit of that row.
                IFeature feature = Features.AddFeature(geometry);
                feature.DataRow.BeginEdit();
                foreach (LayerDataImporter importer in Source.GetFeatures())
                {
                    importer.ImportRecord(component, LayerAttributes.Get(_layer, component), feature.DataRow);
                }
                feature.DataRow.EndEdit();
            }
        }
        // Nothing is written to disk until every component has been added; a suffix from the
        // string table is appended to the given name.
        Features.SaveAs(filename + StringTable.Lookup(303946419), true);
    }

    /// <summary>
    /// Checks for Polygon before PolyLine and returns the first match, so a component is converted
    /// by only one converter.
    /// </summary>
    private IBasicGeometry ToGeometry(VectorMapLayerComponent component)
    {
        if (component.Component is Polygon)
        {
            return GeometryConverter.ToPolygon((Polygon) component.Component);
        }
        if (component.Component is PolyLine)
        {
            return GeometryConverter.ToLineString((PolyLine) component.Component);
        }
        // Any other geometry kind throws, which aborts WriteFile before SaveAs is reached.
        throw new NotSupportedException(StringTable.Lookup(303955794));
    }
}

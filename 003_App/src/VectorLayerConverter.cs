using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using LorroZo.Core.Geo.Geometry;
using DotSpatial.Topology;
using System.Data;
using System.Globalization;
using LorroZo.Models.ProjectLayers;
using Point = LorroZo.Core.Geo.Geometry.Point;

/// <summary>
/// Base class for converting vector feature sets into map layer components
/// </summary>
public abstract class VectorLayerConverter
{
    #region Create Polygons and Polylines

    /// <summary>
    /// Converts coordinates to WGS84 and builds the point list as (Y, X), i.e. latitude first.
    /// </summary>
    protected static PolyLine ToPolyLine(IList<Coordinate> points, ProjectionInfo proj, float simplification)
    {
        //Transform projection into defined Geodetic coordinate system
        var _XYIn = new double[points.Count * 2];
        for (int i = 0; i < points.Count; i++)
        {
            _XYIn[i * 2] = points[i].X;
            _XYIn[i * 2 + 1] = points[i].Y;
        }
        // Projects the interleaved X/Y buffer in place; no Z values are passed.
        Reproject.ReprojectPoints(_XYIn, null, proj, KnownCoordinateSystems.Geographic.World.WGS1984, 0, points.Count);
        var point_set = new List<Point>();

        for (int i = 0; i < points.Count; i++)
        {
            point_set.Add(new Point(_XYIn[i * 2 + 1], _XYIn[i * 2]));
        }

        // A simplification of 0 keeps every point.
        if (simplification != 0F)
            return LorroZo.Core.Geo.Operations.PolyLineSimplification.SimplifyPolyLine(new PolyLine(point_set), simplification);
        else
            return new PolyLine(point_set);
    }

    private LorroZo.Core.Geo.Geometry.Polygon ToPolygon(DotSpatial.Topology.Polygon polygon, ProjectionInfo proj)
    {
        var newprojection = proj;

        //Transform projection into defined Geodetic coordinate system
        if (polygon?.Shell != null)
        {
            var outerbound = ToPolyLine(polygon.Shell.Coordinates, newprojection, 0F);
            // Holes are projected the same way as the shell and never simplified.
            var holes = polygon.Holes.Select(v => ToPolyLine(v.Coordinates, newprojection, 0F)).ToList();

            return new LorroZo.Core.Geo.Geometry.Polygon(outerbound, holes);
        }

        return null;
    }

    /// <summary>
    /// One polyline per part of the geometry, in WGS84 and never simplified.
    /// </summary>
    protected static List<PolyLine> ToPolyLines(IBasicGeometry geometry, ProjectionInfo proj)
    {
        var lines = new List<PolyLine>();
        for (int i = 0; i < geometry.NumGeometries; i++)
            lines.Add(ToPolyLine(geometry.GetBasicGeometryN(i).Coordinates, proj, 0F));
        return lines;
    }

    /// <summary>
    /// One polygon per part of the geometry, in WGS84; a part that is no polygon gives null.
    /// </summary>
    protected List<LorroZo.Core.Geo.Geometry.Polygon> ToPolygons(IBasicGeometry geometry, ProjectionInfo proj)
    {
        var polygons = new List<LorroZo.Core.Geo.Geometry.Polygon>();
        for (int i = 0; i < geometry.NumGeometries; i++)
            polygons.Add(ToPolygon(geometry.GetBasicGeometryN(i) as DotSpatial.Topology.Polygon, proj));
        return polygons;
    }

    #endregion

    protected readonly DepthUnitConverter2 settings;

    public abstract IEnumerable<VectorMapLayerComponent> ConvertFeatures(IFeatureSet fs);

    /// <summary>
    /// Constructor for the converter
    /// </summary>
    /// <param name="parent"></param>
    protected VectorLayerConverter(DepthUnitConverter2 parent = null) { settings = parent; }

    protected float ReadFloatValue(DataRow myRow, DataColumn myColumn)
    {
        var cellValueString = myRow.ItemArray[myColumn.Ordinal];
        var temp = 0F;
        // A cell that fails to parse counts as depth 0 before unit conversion.
        float.TryParse(cellValueString.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out temp);
        // Needs a converter passed to the constructor; the default null fails here.
        return settings.ConvertDepth(temp);
    }
}

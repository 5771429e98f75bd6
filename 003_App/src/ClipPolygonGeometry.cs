using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// The outline a layer is clipped to, as one geometry per simplification level of its polygons.
/// A level is built the first time it is asked for, in its own pixels, and placed on the surface
/// through its owner's transform.
/// </summary>
public sealed class ClipPolygonGeometry
{
    /// <summary>
    /// The pixels a level is built in, across its extent.
    /// </summary>
    private static readonly Size BuildSize = new Size(1024, 1024);
    private const double MetresPerDegreeLatitude = 111320;

    private readonly PolygonMultiScaler _polygons;
    private readonly Dictionary<int, LayerGeometry> _levels = new Dictionary<int, LayerGeometry>();

    public ClipPolygonGeometry(PolygonMultiScaler polygons)
    {
        _polygons = polygons;
    }

    /// <summary>
    /// The polygons by level, or null when there are none.
    /// </summary>
    public List<List<Polygon>> GetPolygons()
    {
        var levels = _polygons?.Geometries;
        return levels != null && levels.Count > 0 && levels[0].Count > 0 ? levels : null;
    }

    /// <summary>
    /// The coarsest level whose simplification stays under a pixel of a view showing the height
    /// in degrees over the height in pixels; for an export, the full detail. Null without
    /// polygons.
    /// </summary>
    public LayerGeometry GetGeometryForScale(double extentHeight, double renderHeight, bool forExport)
    {
        var levels = GetPolygons();
        if (levels == null)
            return null;
        int level = 0;
        if (!forExport && renderHeight > 0)
        {
            double metresPerPixel = extentHeight * MetresPerDegreeLatitude / renderHeight;
            while (level + 1 < levels.Count && level + 1 < PolygonMultiScaler.SimplifyLevels.Length && PolygonMultiScaler.SimplifyLevels[level + 1] <= metresPerPixel)
                level++;
        }
        LayerGeometry geometry;
        if (!_levels.TryGetValue(level, out geometry))
        {
            geometry = Build(levels[level]);
            _levels.Add(level, geometry);
        }
        return geometry;
    }

    private static LayerGeometry Build(List<Polygon> polygons)
    {
        GeographicExtent extent = null;
        foreach (var polygon in polygons.Where(p => p.Extent != null))
            extent = extent == null ? polygon.Extent.Clone() : extent.Union(polygon.Extent);
        if (extent == null)
            return null;
        Point topLeft, bottomRight;
        GeoProjection.GetCorners(extent, out topLeft, out bottomRight);
        var geometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
        using (StreamGeometryContext context = geometry.Open())
        {
            foreach (var ring in polygons.SelectMany(p => new[] { p.Shell }.Concat(p.Holes)))
            {
                var points = ring.Select(p => GeoProjection.ToPixel(BuildSize, topLeft, bottomRight, new Point(p.Longitude, p.Latitude))).ToList();
                if (points.Count == 0)
                    continue;
                context.BeginFigure(points[0], true, true);
                context.PolyLineTo(points, true, false);
            }
        }
        var owner = new MapLayerOwner(GeoProjection.ToPixel(BuildSize, topLeft, bottomRight, new Point(extent.Center.Longitude, extent.Center.Latitude)), new Point(0, 0));
        geometry.Transform = owner.ToTransform();
        return new LayerGeometry(owner, extent, geometry);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Turns the closed contours traced by IsobathBuilder into depth bands: the contours and the
/// outlines of the populated area are nested by containment, and each one's area less the areas
/// nested directly inside it becomes one isobath, clipped to the boundary polygons.
/// </summary>
public static class IsobathAssembler
{
    public static List<Isobath> CreateIsobaths(List<PolygonNode> contours, List<PolygonNode> emptyContours, List<Polygon> exclusions, double interval, GeographicExtent extent)
    {
        var nodes = contours.Concat(emptyContours).ToList();
        PolygonNode.SortAndLink(nodes);

        var isobaths = new List<Isobath>();
        foreach (PolygonNode node in nodes)
        {
            Tuple<float, float> band = GetBand(node, (float)interval);
            if (band == null)
                continue;

            var polygon = new Polygon(node.GetPolygon().Shell, node.GetChildren().Select(child => child.GetPolygon().Shell).ToList());
            if (extent != null && !extent.Overlaps(polygon.Extent))
                continue;

            isobaths.AddRange(ClipToBoundaries(polygon, exclusions).Select(p => new Isobath(p, new LineStyle2(null), band.Item1, band.Item2)));
        }
        return isobaths;
    }

    /// <summary>
    /// The shallower and deeper depth of the area inside a node: between its level and a nested
    /// contour of another level; else one interval away from its level, deeper when the contour
    /// around it is shallower (or when there is none), shallower otherwise. An outline of the
    /// populated area lies one interval above its shallowest nested contour; an outline with no
    /// contour inside gives no band.
    /// </summary>
    private static Tuple<float, float> GetBand(PolygonNode node, float interval)
    {
        var levels = node.GetChildren().Where(IsContour).Select(child => child.Depth).ToList();

        if (!IsContour(node))
            return levels.Count == 0 ? null : Tuple.Create(levels.Min() - interval, levels.Min());

        float level = node.Depth;
        var others = levels.Where(l => l != level).ToList();
        if (others.Count > 0)
            return Tuple.Create(Math.Min(level, others[0]), Math.Max(level, others[0]));

        PolygonNode outer = node.GetParent();
        while (outer != null && !IsContour(outer))
            outer = outer.GetParent();

        return outer == null || outer.Depth < level ? Tuple.Create(level, level + interval) : Tuple.Create(level - interval, level);
    }

    private static bool IsContour(PolygonNode node)
    {
        return node.Type == Views.GpsDepthPath.ePathType.Isobath;
    }

    private static IEnumerable<Polygon> ClipToBoundaries(Polygon polygon, List<Polygon> boundaries)
    {
        if (boundaries == null || boundaries.Count == 0)
            return new List<Polygon> { polygon };

        return boundaries.SelectMany(boundary => PolygonOperations.ClipPolygonsToPolygon(new List<Polygon> { polygon }, boundary));
    }
}

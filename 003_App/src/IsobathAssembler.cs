using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Turns the closed contours traced by IsobathBuilder into depth bands: the contours, the
/// outlines of the populated area and an outline of the whole grid are nested by containment, and
/// each one's area less the areas nested directly inside it becomes one isobath, clipped to the
/// boundary polygons.
/// </summary>
public static class IsobathAssembler
{
    public static List<Isobath> CreateIsobaths(gridded_depth_data grid, List<PolygonNode> contours, List<PolygonNode> emptyContours, List<Polygon> exclusions, double interval, GeographicExtent extent)
    {
        var nodes = contours.Concat(emptyContours).ToList();
        nodes.Add(GridOutline(grid));
        PolygonNode.SortAndLink(nodes);

        var isobaths = new List<Isobath>();
        foreach (PolygonNode node in nodes)
        {
            Tuple<float, float> band = GetBand(grid, node, (float)interval);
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
    /// The shallower and deeper depth of the area inside a node and outside the nodes nested
    /// directly in it. A contour traced with its deeper side inside (marked by IsobathBuilder)
    /// bounds that area from above, else from below; a nested contour bounds it the other way.
    /// A side with no bound lies one interval from the other. An area with no contour on its edge
    /// gets the band, between multiples of the interval as the contour levels are, that holds the
    /// depth of a populated cell inside it, and no band when none lies inside.
    /// </summary>
    private static Tuple<float, float> GetBand(gridded_depth_data grid, PolygonNode node, float interval)
    {
        var shallower = new List<float>();
        var deeper = new List<float>();
        if (IsContour(node))
            (node.GetMarked() == true ? shallower : deeper).Add(node.Depth);
        foreach (PolygonNode child in node.GetChildren().Where(IsContour))
            (child.GetMarked() == true ? deeper : shallower).Add(child.Depth);
        if (shallower.Count == 0 && deeper.Count == 0)
            shallower.AddRange(DepthsInside(grid, node).Take(1).Select(depth => (float)Math.Floor(depth / interval) * interval));

        if (shallower.Count == 0 && deeper.Count == 0)
            return null;

        float top = shallower.Count > 0 ? shallower.Max() : deeper.Min() - interval;
        return Tuple.Create(top, deeper.Count > 0 ? deeper.Min() : top + interval);
    }

    /// <summary>
    /// The depths of the populated cells (DepthGridder.is_populated) inside a node and
    /// outside the nodes nested directly in it, among the corners of the squares of four cells its
    /// outline runs through: an outline traced by IsobathBuilder parts the populated cells from
    /// the rest there, so an area holding any populated cell holds one on its edge. The outline
    /// runs through each square's first cell, half a cell up and left of the square's middle, so a
    /// cell is tested half a cell up and left of its index, where no outline runs; the outlines
    /// are kept at four times their points, which leaves room for the half.
    /// </summary>
    private static IEnumerable<float> DepthsInside(gridded_depth_data grid, PolygonNode node)
    {
        long scale = 4 * grid.Resolution;
        foreach (ClipperLib.IntPoint point in node.geometry.GetScaledPoints())
            for (int x = (int)(point.X / scale); x <= point.X / scale + 1; x++)
                for (int y = (int)(point.Y / scale); y <= point.Y / scale + 1; y++)
                {
                    var cell = new ClipperLib.IntPoint(x * scale - scale / 2, y * scale - scale / 2);
                    if (grid.within_bounds(x, y) && DepthGridder.is_populated(grid.depth_grid[x, y]) && Holds(node, cell) && !node.GetChildren().Any(child => Holds(child, cell)))
                        yield return grid.depth_grid[x, y];
                }
    }

    private static bool Holds(PolygonNode node, ClipperLib.IntPoint point)
    {
        return ClipperLib.Clipper.PointInPolygon(point, node.geometry.GetScaledPoints()) != 0;
    }

    /// <summary>
    /// The rectangle through the cells around the grid, placed as IsobathBuilder places a cell
    /// (its index plus half a cell), so that every contour lies inside it; its area outside the
    /// contours gets the band beyond the outermost contour.
    /// </summary>
    private static PolygonNode GridOutline(gridded_depth_data grid)
    {
        var corners = new[] { Tuple.Create(-1, -1), Tuple.Create(grid.Width, -1), Tuple.Create(grid.Width, grid.Height), Tuple.Create(-1, grid.Height), Tuple.Create(-1, -1) };
        var cells = corners.Select(c => new ClipperLib.IntPoint(c.Item1 * grid.Resolution, c.Item2 * grid.Resolution)).ToList();
        var shell = new PolyLine(corners.Select(c => new Point(
            DistanceCalculations.latitude_at_distance_from_origin_metres(grid.Origin, (c.Item2 + 0.5) * grid.Resolution),
            DistanceCalculations.longitude_at_distance_from_origin_metres(grid.Origin, (c.Item1 + 0.5) * grid.Resolution))));
        return new PolygonNode(PolygonNode.DefaultDepth, cells, new List<Tuple<PolyLine, PolygonNode.PolyLineRole>> { Tuple.Create(shell, PolygonNode.PolyLineRole.Unknown) })
        {
            Type = Views.GpsDepthPath.ePathType.Empty
        };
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

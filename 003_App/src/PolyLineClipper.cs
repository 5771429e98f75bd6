using ClipperLib;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using System.Collections.Generic;
using System.Linq;

public static class PolyLineClipper
{
    /// <summary>
    /// Returns the parts of the lines inside a single closed polygon. No lines gives an empty list,
    /// and no polygon returns the lines unclipped.
    /// </summary>
    public static List<PolyLine> ClipToPoints(
        IEnumerable<PolyLine> polylines,
        IEnumerable<Point> polygon)
    {
        if (polylines == null || !polylines.Any())
        {
            return new List<PolyLine>();
        }

        if (polygon == null || !polygon.Any())
        {
            return polylines.ToList();
        }

        IList<Point> poly = polygon as IList<Point> ?? polygon.ToList();
        CompositeGeographicExtent polygonextent = new CompositeGeographicExtent(poly);
        Clipper c = new Clipper();

        // Lines whose bounding extent does not overlap the polygon's extent are dropped before
        // clipping and never appear in the result.
        foreach (PolyLine l in polylines.Where(l => polygonextent.Extent.Overlaps(l.Extent)))
        {
            c.AddPath(ClipperLibHelpers.PolyLineAsClipperPolygon(l), PolyType.ptSubject, false);
        }

        // The subjects are open paths, so Clipper returns clipped segments rather than filled
        // areas.
        c.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(poly), PolyType.ptClip, true);

        PolyTree polytree = new PolyTree();
        c.Execute(
            ClipType.ctIntersection,
            polytree,
            PolyFillType.pftNonZero,
            PolyFillType.pftNonZero);

        return Clipper.PolyTreeToPaths(polytree).Select(v => ClipperLibHelpers.PolyLineFromClipperPolygon(v)).ToList();
    }

    public static List<PolyLine> ClipPolyLinesByPaths(
        IEnumerable<PolyLine> polylines,
        List<List<IntPoint>> polygons)
    {
        // Unlike ClipToPoints, empty or null lines give null here.
        if (polylines == null || !polylines.Any())
        {
            return null;
        }

        if (polygons == null || polygons.Count == 0)
        {
            return polylines.ToList();
        }

        Clipper c = new Clipper();
        c.AddPaths(polygons, PolyType.ptClip, true);
        c.AddPaths(polylines.Select(v => v.PolyLineAsClipperPolygon).ToList(), PolyType.ptSubject, false);

        PolyTree polygontree = new PolyTree();
        // Even-odd fill on the clip paths means regions covered twice, such as overlapping
        // polygons or nested rings, count as outside.
        c.Execute(ClipType.ctIntersection, polygontree, PolyFillType.pftNonZero, PolyFillType.pftEvenOdd);

        return Clipper.PolyTreeToPaths(polygontree).Select(v => ClipperLibHelpers.PolyLineFromClipperPolygon(v)).ToList();
    }

    public static List<PolyLine> ClipPolyLinesByPolygons(IEnumerable<PolyLine> polylines, IEnumerable<Polygon> polygons)
    {
        if (polylines == null || !polylines.Any())
        {
            return null;
        }

        IList<Polygon> polys = polygons == null ? null : (polygons as IList<Polygon> ?? polygons.ToList());
        if (polys == null || polys.Count == 0)
        {
            return polylines.ToList();
        }

        Clipper c = new Clipper();

        foreach (Polygon p in polys)
        {
            c.AddPath(p.PolygonAsClipperPolygon, PolyType.ptClip, true);
            // Holes are added as clip rings. Under even-odd they cancel the area of their outer
            // ring, so lines inside holes are removed.
            c.AddPaths(p.HolesAsClipperPolygons, PolyType.ptClip, true);
        }
        c.AddPaths(polylines.Select(v => v.PolyLineAsClipperPolygon).ToList(), PolyType.ptSubject, false);

        PolyTree polygontree = new PolyTree();
        c.Execute(ClipType.ctIntersection, polygontree, PolyFillType.pftNonZero, PolyFillType.pftEvenOdd);

        return Clipper.PolyTreeToPaths(polygontree).Select(v => ClipperLibHelpers.PolyLineFromClipperPolygon(v)).ToList();
    }
}

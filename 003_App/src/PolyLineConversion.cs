/*
 * Converts geographic points to and from Clipper integer points, scaled by 1e9, and flattens a
 * Clipper polygon tree into polygons with holes.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Polygon = LorroZo.Core.Geo.Geometry.Polygon;
using LorroZo.Core.Geo.Geometry;

public static class PolyLineConversion
{
    public static List<IntPoint> ToClipperPoints(IEnumerable<Point> list)
    {
        // X holds longitude and Y latitude, each times 1e9, so 12.5 becomes 12500000000.
        return list?.Select(a => new IntPoint(a.Longitude * 1000000000, a.Latitude * 1000000000)).ToList();
    }

    public static PolyLine ToPolyLine(List<IntPoint> list)
    {
        return new PolyLine(list?.Select(a => new Point(a.Y / 1000000000.0 , a.X / 1000000000.0)));
    }

    public static PolyLine ToPolyLineFromSamples(IEnumerable<CoordinateRecord> pos)
    {
        return new PolyLine(pos.Select(e=> new Point(e.GetLatitude(), e.GetLongitude())).ToList());
    }

    public static void CollectPolygons(PolyNode node, List<Polygon> list)
    {
        if (!node.IsHole && node.Contour?.Count > 0)
        {
            // Children of an outer contour become its holes, and the recursion below collects
            // outer contours nested inside those holes.
            var holes = node.Childs.Select(v=>ToPolyLine(v.Contour)).ToList();
            list.Add(new Polygon(ToPolyLine(node.Contour),  holes));
        }

        foreach (var poly in node.Childs)
        {
            CollectPolygons(poly, list);
        }
    }
}

/*
 * Converts between the geographic point, line and polygon types and Clipper's integer paths, with
 * longitude on X and latitude on Y. The line, polygon and hole converters all map the point
 * converters over their points, and PolyTreeToPolygons turns a Clipper result tree back into
 * polygons with holes.
 */
using ClipperLib;
using System.Collections.Generic;
using System.Linq;

using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Core.Geo.Operations
{
    public static class ClipperLibHelpers
    {
        /// <summary>
        /// Integer units per degree: longitude 151.5 becomes X 151500000000, and any fraction left
        /// after scaling is dropped when IntPoint casts the double.
        /// </summary>
        private const double ClipperScale = 1000000000;

        public static IntPoint PointAsClipperIntPoint(IPoint point)
        {
            return new IntPoint(point.Longitude * ClipperScale, point.Latitude * ClipperScale);
        }

        public static Point ClipperIntPointAsPoint(IntPoint intPoint)
        {
            // Undoes PointAsClipperIntPoint by dividing Y (latitude) back and passing it first,
            // then X (longitude).
            return new Point(intPoint.Y / ClipperScale, intPoint.X / ClipperScale);
        }

        public static List<IntPoint> PolyLineAsClipperPolygon(PolyLine polyLine)
        {
            return polyLine?.Select(PointAsClipperIntPoint).ToList();
        }

        public static List<IntPoint> PointsAsClipperPolygon(IEnumerable<Point> points)
        {
            return points?.Select(PointAsClipperIntPoint).ToList();
        }

        public static PolyLine PolyLineFromClipperPolygon(List<IntPoint> clipperPolygon)
        {
            return new PolyLine(clipperPolygon?.Select(ClipperIntPointAsPoint));
        }

        public static List<IntPoint> PolygonAsClipperPolygon(Polygon polygon)
        {
            var shell = polygon.Shell;
            return shell?.Select(PointAsClipperIntPoint).ToList();
        }

        public static List<List<IntPoint>> HolesAsClipperPolygons(Polygon polygon)
        {
            var holes = polygon.Holes;
            return holes?.Select(pl => pl.Select(PointAsClipperIntPoint).ToList()).ToList();
        }

        public static bool PolyLineOrientation(PolyLine polyLine)
        {
            if (polyLine != null && !polyLine.Any())
                return true;
            // Returns the negation of Clipper's orientation test on the scaled points, so true and
            // false are swapped relative to Clipper's own result.
            return !Clipper.Orientation(polyLine.Select(p =>
            {
                var point = new IntPoint(p.Longitude * ClipperScale, p.Latitude * ClipperScale);
                return point;
            }).ToList());
        }

        public static void PolyTreeToPolygons(PolyNode node, List<Polygon> polygons)
        {
            //only add shell polygons
            if (!node.IsHole && node.Contour != null && node.Contour.Count > 0)
            {
                // Only the direct children of a shell node become its holes; deeper descendants
                // are handled by the recursion below.
                var holes = node.Childs.Select(child => PolyLineFromClipperPolygon(child.Contour)).ToList();
                polygons.Add(new Polygon(PolyLineFromClipperPolygon(node.Contour), holes));
            }
            // Every child is visited, so an island inside a hole, which Clipper nests under that
            // hole's node, becomes a separate polygon.
            foreach (var child in node.Childs)
            {
                PolyTreeToPolygons(child, polygons);
            }
        }
    }
}

/*
 * Clips open polylines against closed clip regions with the Clipper library and keeps only the
 * parts that lie inside. Each method builds a new Clipper, adds the polylines as open subject
 * paths and the region as closed clip paths, runs an intersection into a PolyTree, and turns the
 * resulting paths back into PolyLine objects. The overloads differ in how the clip region is
 * supplied and in the fill rule used for it.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Core.Geo.Operations
{
    public class PolyLineOperations
    {
        public static List<PolyLine> ClipPolyLinesToPolygon(
            IEnumerable<PolyLine> subjectPolyLines,
            IEnumerable<Point> clippingPolygon)
        {
            // Null or empty subjects give an empty list here, while both ClipPolyLinesToPolygons
            // overloads return null in that case.
            if (subjectPolyLines == null || !subjectPolyLines.Any()) return new List<PolyLine>();
            // With no clip polygon there is nothing to clip against, so every polyline is returned
            // unclipped.
            if (clippingPolygon == null || !clippingPolygon.Any()) return subjectPolyLines.ToList();

            var clipPolygon = clippingPolygon as IList<Point> ?? clippingPolygon.ToList();
            var clipExtent = new CompositeGeographicExtent(clipPolygon);

            var clipper = new ClipperLib.Clipper(0);
            // Polylines whose extent does not overlap the clip polygon's extent are never added,
            // so they contribute nothing to the result.
            foreach (var polyLine in subjectPolyLines.Where(p => clipExtent.Extent.Overlaps(p.Extent)))
            {
                // Passing false marks the path as open, so the intersection returns line pieces
                // rather than filled areas.
                clipper.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(polyLine), ClipperLib.PolyType.ptSubject, false);
            }
            clipper.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(clipPolygon), ClipperLib.PolyType.ptClip, true);

            var tree = new ClipperLib.PolyTree();
            clipper.Execute(ClipperLib.ClipType.ctIntersection, tree, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            // A polyline that leaves and re-enters the region comes back as one output polyline
            // for each inside stretch.
            return ClipperLib.Clipper.PolyTreeToPaths(tree).Select(ClipperLibHelpers.PolyLineFromClipperPolygon).ToList();
        }

        public static List<PolyLine> ClipPolyLinesToPolygons(
            IEnumerable<PolyLine> polyLines,
            List<List<ClipperLib.IntPoint>> clippingPolygons)
        {
            if (polyLines == null || !polyLines.Any()) return null;
            if (clippingPolygons == null || clippingPolygons.Count == 0) return polyLines.ToList();

            var clipper = new ClipperLib.Clipper(0);
            clipper.AddPaths(clippingPolygons, ClipperLib.PolyType.ptClip, true);
            clipper.AddPaths(polyLines.Select(ClipperLibHelpers.PointsAsClipperPolygon).ToList(), ClipperLib.PolyType.ptSubject, false);

            var tree = new ClipperLib.PolyTree();
            // Even-odd fill on the clip side means an area covered by two clip paths counts as
            // outside.
            clipper.Execute(ClipperLib.ClipType.ctIntersection, tree, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftEvenOdd);
            return ClipperLib.Clipper.PolyTreeToPaths(tree).Select(ClipperLibHelpers.PolyLineFromClipperPolygon).ToList();
        }

        public static List<PolyLine> ClipPolyLinesToPolygons(
            IEnumerable<PolyLine> polyLines,
            IEnumerable<Polygon> clippingPolygons)
        {
            if (polyLines == null || !polyLines.Any()) return null;

            var polygons = clippingPolygons as IList<Polygon> ?? clippingPolygons?.ToList();
            if (clippingPolygons == null || polygons.Count == 0) return polyLines.ToList();

            var clipper = new ClipperLib.Clipper(0);
            // Exterior rings and holes are all added as clip paths, and the even-odd clip fill at
            // the Execute call makes hole interiors count as outside, so line parts inside holes
            // are dropped.
            foreach (var clippingPolygon in polygons)
            {
                //Exterior   
                clipper.AddPath(ClipperLibHelpers.PolygonAsClipperPolygon(clippingPolygon), ClipperLib.PolyType.ptClip, true);

                //Holes
                clipper.AddPaths(ClipperLibHelpers.HolesAsClipperPolygons(clippingPolygon), ClipperLib.PolyType.ptClip, true);
            }

            clipper.AddPaths(polyLines.Select(ClipperLibHelpers.PointsAsClipperPolygon).ToList(), ClipperLib.PolyType.ptSubject, false);

            var tree = new ClipperLib.PolyTree();
            clipper.Execute(ClipperLib.ClipType.ctIntersection, tree, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftEvenOdd);
            return ClipperLib.Clipper.PolyTreeToPaths(tree).Select(ClipperLibHelpers.PolyLineFromClipperPolygon).ToList();
        }
    }
}

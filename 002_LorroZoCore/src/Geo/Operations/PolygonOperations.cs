using ClipperLib;
using LorroZo.Core.Geo.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Core.Geo.Operations
{
    public static class PolygonOperations
    {
        /// <summary>
        /// A union of a single path resolves self-intersections into non-intersecting outlines,
        /// which may yield several paths.
        /// </summary>
        public static List<List<IntPoint>> SimplifyPolygon(List<IntPoint> poly, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var result = new List<List<IntPoint>>();
            var diffClip = new Clipper {StrictlySimple = false};
            diffClip.AddPath(poly, PolyType.ptSubject, true);
            diffClip.Execute(ClipType.ctUnion, result, fillType, fillType);
            return result;
        }

        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var result = new List<List<IntPoint>>();
            var diffClip = new Clipper {StrictlySimple = false};
            diffClip.AddPaths(polys, PolyType.ptSubject, true);
            diffClip.Execute(ClipType.ctUnion, result, fillType, fillType);
            return result;
        }

        public static NetTopologySuite.Geometries.LinearRing PolygonPolyLineToLinearRing(PolyLine polyLine)
        {
            var lRing = polyLine.Select(p => new NetTopologySuite.Geometries.Coordinate(p.Longitude, p.Latitude)).ToList();
            //need closed rings, same as clipperlib expects but we don't want to mess with shapefile and point modifications so we're going to add an extra point at the end rather than modify in place
            lRing.Add(lRing[0]);
            return new NetTopologySuite.Geometries.LinearRing(lRing.ToArray());
        }

        /// <summary>
        /// Returns square metres as measured on a local plane around the first shell point, so
        /// distortion grows with the polygon's size.
        /// </summary>
        public static double Area(this Polygon polygon)
        {
            //can't calculate area of 1 pt or line (unlike sql server geo type)
            if (polygon.Shell.Count() < 3)
                return 0;
            //need to translate to x y system for area calculations
            var origin = polygon.Shell.First();
            // Point takes latitude first, so y metres come first and the x/y order matches the
            // degree version.
            var meterSpace = polygon.Shell.Select(p =>
                new Point(DistanceCalculations.distance_from_origin_y_metres(origin, p.Latitude),
                    DistanceCalculations.distance_from_origin_x_metres(origin, p.Longitude))).ToList();
            //now do holes
            var holes = new List<PolyLine>();
            foreach (var hole in polygon.Holes)
                holes.Add(new PolyLine(hole.Select(p =>
                        new Point(DistanceCalculations.distance_from_origin_y_metres(origin, p.Latitude),
                            DistanceCalculations.distance_from_origin_x_metres(origin, p.Longitude)))));
            //GeoAPI Conversions
            var gPolygon = new Polygon(new PolyLine(meterSpace), holes);
            // Holes with fewer than 3 points are dropped, since a ring from them would not be
            // valid.
            return (new NetTopologySuite.Geometries.Polygon(PolygonPolyLineToLinearRing(gPolygon.Shell),
                gPolygon.Holes.Where(hole => hole.Count() >= 3).Select(hole =>
                    PolygonPolyLineToLinearRing(hole))
                    .ToArray())).Area;
        }

        /// <summary>
        /// Returns the operation of the extent boundary outside of the polygon
        /// </summary>
        public static List<Polygon> InvertPolygons(IEnumerable<Polygon> polygons, GeographicExtent extent)
        {
            // Null, or an empty polygon set, returns null rather than an empty list.
            if (polygons == null || extent == null)
                return null;
            var lPolygons = polygons as IList<Polygon> ?? polygons.ToList();
            if (!lPolygons.Any())
                return null;
            var clipper = new Clipper();
            clipper.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(extent?.Points), PolyType.ptSubject, true);
            // Polygons outside the extent are skipped, since they cannot cut it.
            foreach (var polygon in lPolygons.Where(p => extent.Overlaps(p.Extent)))
            {
                // Holes go in as clip paths as well, so with non-zero fill they are removed from
                // the extent, the same as shells.
                clipper.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(polygon.Shell), PolyType.ptClip, true);
                //'add' the holes to the clip region
                foreach (var hole in polygon.Holes)
                    clipper.AddPath(ClipperLibHelpers.PointsAsClipperPolygon(hole), PolyType.ptClip, true);
            }
            //this will return lots and lots of holes to MultiPart shapes....
            var solution = new PolyTree();
            // Non-zero fill lets overlapping clip shells merge instead of cancelling out.
            clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            var solutionPolygons = new List<Polygon>();
            ClipperLibHelpers.PolyTreeToPolygons(solution, solutionPolygons);
            return solutionPolygons;
        }

        /// <summary>
        /// Clips the polygon(s) passed in the first argument to the polygon specified in the second argument
        /// </summary>
        public static List<Polygon> ClipPolygonsToPolygon(IEnumerable<Polygon> subjectPolygons,
            Polygon clippingPolygon)
        {
            //return a list of subject polygons that intersect ... if they're not different from the input subject polygons return them anyway
            if (subjectPolygons == null || !subjectPolygons.Any())
                return new List<Polygon>();

            //die early -- return subject polys (choice not to return empty list as a subject polygon may overlay the clipping area)
            if (clippingPolygon == null || !clippingPolygon.Shell.Any())
                return subjectPolygons.ToList();

            var clipper = new Clipper();
            foreach (var subjectPolygon in subjectPolygons)
            {
                //Simplify all subject polygons "just in case" even though they should already be simplified
                clipper.AddPaths(SimplifyPolygon(ClipperLibHelpers.PolygonAsClipperPolygon(subjectPolygon)),
                    PolyType.ptSubject, true);
                // Holes are added as subjects, so even-odd fill turns them into gaps inside their
                // shell.
                clipper.AddPaths(SimplifyPolygons(ClipperLibHelpers.HolesAsClipperPolygons(subjectPolygon)),
                    PolyType.ptSubject, true);
            }
            clipper.AddPath(ClipperLibHelpers.PolygonAsClipperPolygon(clippingPolygon), PolyType.ptClip, true);
            clipper.AddPaths(SimplifyPolygons(ClipperLibHelpers.HolesAsClipperPolygons(clippingPolygon)), PolyType.ptClip,
                true);
            var solution = new PolyTree();
            // Even-odd on both sides is what makes holes subtract; non-zero fill would fill them
            // in.
            clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            //get intersected polygons (or new ones)
            var solutionPolygons = new List<Polygon>();
            ClipperLibHelpers.PolyTreeToPolygons(solution, solutionPolygons);
            return solutionPolygons;
        }

        /// <summary>
        /// Clips a set of shells with holes to a specified polygon - handles multipolygons with holes more efficiently than individual approach
        /// </summary>
        public static List<Polygon> ClipPolygonsToPolygon(IEnumerable<PolyLine> shells, IEnumerable<PolyLine> holes,
            IEnumerable<Point> clippingPolygon)
        {
            // Unlike the other overload, a missing clip region returns null.
            if (clippingPolygon == null || !clippingPolygon.Any())
                return null;
            // With no shells, the clip region itself becomes the only shell, so the result is the
            // clip region minus the holes.
            if (shells == null || !shells.Any())
                shells = new List<PolyLine>() { new PolyLine(clippingPolygon) };
            var poly = clippingPolygon as IList<Point> ?? clippingPolygon.ToList();
            var clipExtent = new CompositeGeographicExtent(poly);
            var clipper = new Clipper();
            // Shells are the clip side here and the clip region is the subject; for an
            // intersection the roles can be swapped.
            foreach (var shell in shells.Where(p => clipExtent.Extent.Overlaps(p.Extent)))
                clipper.AddPaths(SimplifyPolygon(ClipperLibHelpers.PointsAsClipperPolygon(shell)), PolyType.ptClip,
                    true);
            clipper.AddPaths(SimplifyPolygon(ClipperLibHelpers.PointsAsClipperPolygon(poly)), PolyType.ptSubject, true);
            //shells intersected with clip
            var solutionShells = new List<List<IntPoint>>();
            clipper.Execute(ClipType.ctIntersection, solutionShells, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            //do again for holes so that we can handle them properly
            clipper = new Clipper();
            // holes must not be null. Its overlapping members are unioned first, so overlapping
            // holes subtract only once.
            foreach (var hole in holes.Where(p => clipExtent.Extent.Overlaps(p.Extent)))
                clipper.AddPaths(SimplifyPolygon(ClipperLibHelpers.PointsAsClipperPolygon(hole)), PolyType.ptSubject,
                    true);
            var solutionHoles = new List<List<IntPoint>>();
            clipper.Execute(ClipType.ctUnion, solutionHoles, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            clipper = new Clipper();
            clipper.AddPaths(solutionShells, PolyType.ptSubject, true);
            clipper.AddPaths(solutionHoles, PolyType.ptClip, true);
            var solution = new PolyTree();
            // Holes are subtracted after the intersection, so a hole outside every shell has no
            // effect.
            clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            var solutionPolygons = new List<Polygon>();
            ClipperLibHelpers.PolyTreeToPolygons(solution, solutionPolygons);
            return solutionPolygons;
        }

        public static List<Polygon> OffsetPolygons(IEnumerable<Polygon> subjectPolygons, int offset)
        {
            if (subjectPolygons == null || !subjectPolygons.Any())
                return new List<Polygon>();
            // Miter limit 2 bounds spike length at sharp corners; 0.25 is the arc tolerance.
            var offsetClip = new ClipperOffset(2.0, 0.25);
            foreach (var subjectPolygon in subjectPolygons)
            {
                //Simplify all subject polygons "just in case" even though they should already be simplified
                offsetClip.AddPaths(SimplifyPolygon(ClipperLibHelpers.PolygonAsClipperPolygon(subjectPolygon)),
                    JoinType.jtMiter, EndType.etClosedPolygon);
                offsetClip.AddPaths(SimplifyPolygons(ClipperLibHelpers.HolesAsClipperPolygons(subjectPolygon)).Select(hole => Enumerable.Reverse(hole).ToList()).ToList(),
                    JoinType.jtMiter, EndType.etClosedPolygon);
            }
            var solution = new PolyTree();
            // Offset is in scaled units of 1e-9 degree, so 1000000 is roughly 0.001 degree;
            // negative values shrink.
            offsetClip.Execute(ref solution, offset);
            //get intersected polygons (or new ones)
            var solutionPolygons = new List<Polygon>();
            ClipperLibHelpers.PolyTreeToPolygons(solution, solutionPolygons);
            return solutionPolygons;
        }

        public static List<Polygon> UnionPolygons(IEnumerable<Polygon> subjectPolygons)
        {
            if (subjectPolygons == null || !subjectPolygons.Any())
                return new List<Polygon>();
            var clipper = new Clipper();
            foreach (var subjectPolygon in subjectPolygons)
            {
                //Simplify all subject polygons "just in case" even though they should already be simplified
                clipper.AddPaths(SimplifyPolygon(ClipperLibHelpers.PolygonAsClipperPolygon(subjectPolygon)),
                    PolyType.ptSubject, true);
                clipper.AddPaths(SimplifyPolygons(ClipperLibHelpers.HolesAsClipperPolygons(subjectPolygon)).Select(hole => Enumerable.Reverse(hole).ToList()).ToList(),
                    PolyType.ptSubject, true);
            }
            var solution = new PolyTree();
            // Simplifying gives each hole the shells' winding, so it is reversed: under non-zero
            // fill a hole stays open unless another polygon covers it.
            clipper.Execute(ClipType.ctUnion, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            var solutionPolygons = new List<Polygon>();
            ClipperLibHelpers.PolyTreeToPolygons(solution, solutionPolygons);
            return solutionPolygons;
        }

        public static bool PointInPolygon(IPoint point, Polygon polygon)
        {
            // Only the shell is tested: a point in a hole counts as inside, and points on the edge
            // also count (Clipper returns -1).
            return Clipper.PointInPolygon(ClipperLibHelpers.PointAsClipperIntPoint(point),
                       ClipperLibHelpers.PolygonAsClipperPolygon(polygon)) !=
                   0;
        }
    }
}

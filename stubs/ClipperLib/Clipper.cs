// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System;
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    /// <summary>Boolean clipping of subject paths (closed or open) against closed clip paths.</summary>
    public class Clipper
    {
        private readonly C2.Paths64 _subjects = new C2.Paths64();
        private readonly C2.Paths64 _openSubjects = new C2.Paths64();
        private readonly C2.Paths64 _clips = new C2.Paths64();

        /// <summary>The options are not used: the callers pass 0.</summary>
        public Clipper(int initOptions = 0) { }

        /// <summary>Kept for the callers; Clipper2 has no such switch, so it has no effect.</summary>
        public bool StrictlySimple { get; set; }

        /// <summary>
        /// Copies the path in. Returns false, adding nothing, for a null path or one too short
        /// (under 3 points closed, under 2 open). Open paths can only be subjects.
        /// </summary>
        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (!closed && polyType == PolyType.ptClip)
                throw new ArgumentException("Open paths can only be subjects.", nameof(closed));
            if (path == null || path.Count < (closed ? 3 : 2))
                return false;
            var target = !closed ? _openSubjects : polyType == PolyType.ptSubject ? _subjects : _clips;
            target.Add(ClipperConvert.ToPath64(path));
            return true;
        }

        /// <summary>Adds each path; true when at least one was added. A null list adds nothing.</summary>
        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            var added = false;
            if (paths == null)
                return false;
            foreach (var path in paths)
                added |= AddPath(path, polyType, closed);
            return added;
        }

        /// <summary>Older name: adds a closed path.</summary>
        public bool AddPolygon(List<IntPoint> path, PolyType polyType) => AddPath(path, polyType, true);

        /// <summary>Older name: adds closed paths.</summary>
        public bool AddPolygons(List<List<IntPoint>> paths, PolyType polyType) => AddPaths(paths, polyType, true);

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType) =>
            Execute(clipType, solution, fillType, fillType);

        public bool Execute(ClipType clipType, PolyTree solution, PolyFillType fillType) =>
            Execute(clipType, solution, fillType, fillType);

        /// <summary>
        /// Replaces the contents of <paramref name="solution"/> with the closed result paths.
        /// Clipped open paths are only returned by the PolyTree overload.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var closed = new C2.Paths64();
            var ok = Prepare(subjFillType, clipFillType, out var fillRule)
                .Execute(ClipperConvert.ToClipType(clipType), fillRule, closed);
            solution.Clear();
            solution.AddRange(ClipperConvert.ToPaths(closed));
            return ok;
        }

        /// <summary>
        /// Replaces the contents of <paramref name="solution"/>: closed results as Clipper2 nests
        /// them (holes as children of their outer), then clipped open paths as children of the
        /// root with IsOpen set.
        /// </summary>
        public bool Execute(ClipType clipType, PolyTree solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var tree = new C2.PolyTree64();
            var open = new C2.Paths64();
            var ok = Prepare(subjFillType, clipFillType, out var fillRule)
                .Execute(ClipperConvert.ToClipType(clipType), fillRule, tree, open);
            ClipperConvert.FillTree(solution, tree, open);
            return ok;
        }

        /// <summary>
        /// Clipper2 takes one fill rule for subjects and clips together. When both fill types are
        /// the same it is used as is. When they differ, the closed subjects and the clips are each
        /// first unioned under their own fill type; the unions do not overlap and have outers
        /// counter-clockwise and holes clockwise, so the operation then runs under NonZero and
        /// each side keeps the region its own fill type gave it.
        /// </summary>
        private C2.Clipper64 Prepare(PolyFillType subjFillType, PolyFillType clipFillType, out C2.FillRule fillRule)
        {
            var subjects = _subjects;
            var clips = _clips;
            fillRule = ClipperConvert.ToFillRule(subjFillType);
            if (subjFillType != clipFillType)
            {
                subjects = C2.Clipper.Union(_subjects, ClipperConvert.ToFillRule(subjFillType));
                clips = C2.Clipper.Union(_clips, ClipperConvert.ToFillRule(clipFillType));
                fillRule = C2.FillRule.NonZero;
            }
            var clipper = new C2.Clipper64();
            clipper.AddSubject(subjects);
            clipper.AddOpenSubject(_openSubjects);
            clipper.AddClip(clips);
            return clipper;
        }

        /// <summary>True when the signed area is >= 0 (counter-clockwise with Y up), as Clipper2's IsPositive.</summary>
        public static bool Orientation(List<IntPoint> poly) => C2.Clipper.IsPositive(ClipperConvert.ToPath64(poly));

        /// <summary>Signed area, positive for counter-clockwise with Y up.</summary>
        public static double Area(List<IntPoint> poly) => C2.Clipper.Area(ClipperConvert.ToPath64(poly));

        /// <summary>0 outside, 1 inside, -1 on the edge.</summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            switch (C2.Clipper.PointInPolygon(new C2.Point64(pt.X, pt.Y), ClipperConvert.ToPath64(path)))
            {
                case C2.PointInPolygonResult.IsInside: return 1;
                case C2.PointInPolygonResult.IsOn: return -1;
                default: return 0;
            }
        }

        /// <summary>All contours of the tree, depth first: closed ones and open ones.</summary>
        public static List<List<IntPoint>> PolyTreeToPaths(PolyTree polytree)
        {
            var result = new List<List<IntPoint>>();
            AddPaths(polytree, result);
            return result;
        }

        private static void AddPaths(PolyNode node, List<List<IntPoint>> result)
        {
            if (node.Contour.Count > 0)
                result.Add(new List<IntPoint>(node.Contour));
            foreach (var child in node.Childs)
                AddPaths(child, result);
        }

        /// <summary>Union of the path with itself, which resolves self-intersections.</summary>
        public static List<List<IntPoint>> SimplifyPolygon(List<IntPoint> poly, PolyFillType fillType = PolyFillType.pftEvenOdd) =>
            SimplifyPolygons(new List<List<IntPoint>> { poly }, fillType);

        /// <summary>Union of the paths with themselves, which resolves self-intersections and overlaps.</summary>
        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var c = new Clipper();
            c.AddPaths(polys, PolyType.ptSubject, true);
            var result = new List<List<IntPoint>>();
            c.Execute(ClipType.ctUnion, result, fillType, fillType);
            return result;
        }
    }
}

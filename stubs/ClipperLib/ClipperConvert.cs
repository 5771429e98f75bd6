// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    /// <summary>Conversions between the old types and Clipper2's.</summary>
    internal static class ClipperConvert
    {
        internal static C2.Path64 ToPath64(List<IntPoint> path)
        {
            var result = new C2.Path64(path.Count);
            foreach (var p in path)
                result.Add(new C2.Point64(p.X, p.Y));
            return result;
        }

        internal static C2.Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            var result = new C2.Paths64(paths.Count);
            foreach (var path in paths)
                if (path != null)
                    result.Add(ToPath64(path));
            return result;
        }

        internal static List<IntPoint> ToPath(C2.Path64 path)
        {
            var result = new List<IntPoint>(path.Count);
            foreach (var p in path)
                result.Add(new IntPoint(p.X, p.Y));
            return result;
        }

        internal static List<List<IntPoint>> ToPaths(C2.Paths64 paths)
        {
            var result = new List<List<IntPoint>>(paths.Count);
            foreach (var path in paths)
                result.Add(ToPath(path));
            return result;
        }

        /// <summary>Fills <paramref name="tree"/> from Clipper2's tree; open paths become root children with IsOpen.</summary>
        internal static void FillTree(PolyTree tree, C2.PolyTree64 source, C2.Paths64 openPaths)
        {
            tree.Clear();
            AddChildren(tree, source);
            if (openPaths == null)
                return;
            foreach (var open in openPaths)
            {
                var node = new PolyNode { IsOpen = true };
                node.Contour.AddRange(ToPath(open));
                tree.AddChild(node);
            }
        }

        private static void AddChildren(PolyNode target, C2.PolyPath64 source)
        {
            for (var i = 0; i < source.Count; i++)
            {
                var child = source.Child(i);
                var node = new PolyNode { IsHole = child.IsHole };
                node.Contour.AddRange(ToPath(child.Polygon));
                target.AddChild(node);
                AddChildren(node, child);
            }
        }

        internal static C2.FillRule ToFillRule(PolyFillType fill)
        {
            switch (fill)
            {
                case PolyFillType.pftNonZero: return C2.FillRule.NonZero;
                case PolyFillType.pftPositive: return C2.FillRule.Positive;
                case PolyFillType.pftNegative: return C2.FillRule.Negative;
                default: return C2.FillRule.EvenOdd;
            }
        }

        internal static C2.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection: return C2.ClipType.Intersection;
                case ClipType.ctUnion: return C2.ClipType.Union;
                case ClipType.ctDifference: return C2.ClipType.Difference;
                default: return C2.ClipType.Xor;
            }
        }

        internal static C2.JoinType ToJoinType(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtSquare: return C2.JoinType.Square;
                case JoinType.jtRound: return C2.JoinType.Round;
                default: return C2.JoinType.Miter;
            }
        }

        internal static C2.EndType ToEndType(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedLine: return C2.EndType.Joined;
                case EndType.etOpenButt: return C2.EndType.Butt;
                case EndType.etOpenSquare: return C2.EndType.Square;
                case EndType.etOpenRound: return C2.EndType.Round;
                default: return C2.EndType.Polygon;
            }
        }
    }
}

// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    /// <summary>Grows (positive delta) or shrinks (negative delta) paths, via Clipper2's ClipperOffset.</summary>
    public class ClipperOffset
    {
        private readonly C2.ClipperOffset _offset;

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            _offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            if (path != null && path.Count > 0)
                _offset.AddPath(ClipperConvert.ToPath64(path), ClipperConvert.ToJoinType(joinType), ClipperConvert.ToEndType(endType));
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            if (paths != null)
                _offset.AddPaths(ClipperConvert.ToPaths64(paths), ClipperConvert.ToJoinType(joinType), ClipperConvert.ToEndType(endType));
        }

        public void Clear() => _offset.Clear();

        /// <summary>Replaces <paramref name="solution"/> with the offset paths.</summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new C2.Paths64();
            _offset.Execute(delta, result);
            solution = ClipperConvert.ToPaths(result);
        }

        /// <summary>Replaces the contents of <paramref name="solution"/> with the offset result, holes nested.</summary>
        public void Execute(ref PolyTree solution, double delta)
        {
            var tree = new C2.PolyTree64();
            _offset.Execute(delta, tree);
            if (solution == null)
                solution = new PolyTree();
            ClipperConvert.FillTree(solution, tree, null);
        }
    }
}

// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    /// <summary>
    /// Grows (positive delta) or shrinks (negative delta) paths, via Clipper2's ClipperOffset. As in
    /// Clipper 6, paths added in several calls are offset together, so a hole (the other winding)
    /// added apart from its shell still shrinks as the shell grows.
    /// </summary>
    public class ClipperOffset
    {
        private readonly C2.ClipperOffset _offset;
        private readonly Dictionary<(JoinType, EndType), C2.Paths64> _pending = new Dictionary<(JoinType, EndType), C2.Paths64>();

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            _offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            if (path != null && path.Count > 0)
                Pending(joinType, endType).Add(ClipperConvert.ToPath64(path));
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            if (paths != null)
                Pending(joinType, endType).AddRange(ClipperConvert.ToPaths64(paths));
        }

        public void Clear()
        {
            _pending.Clear();
            _offset.Clear();
        }

        private C2.Paths64 Pending(JoinType joinType, EndType endType)
        {
            if (!_pending.TryGetValue((joinType, endType), out var paths))
                _pending[(joinType, endType)] = paths = new C2.Paths64();
            return paths;
        }

        /// <summary>Hands the paths added so far to Clipper2, one group per join and end type.</summary>
        private void AddPending()
        {
            foreach (var group in _pending)
                _offset.AddPaths(group.Value, ClipperConvert.ToJoinType(group.Key.Item1), ClipperConvert.ToEndType(group.Key.Item2));
            _pending.Clear();
        }

        /// <summary>Replaces <paramref name="solution"/> with the offset paths.</summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new C2.Paths64();
            AddPending();
            _offset.Execute(delta, result);
            solution = ClipperConvert.ToPaths(result);
        }

        /// <summary>Replaces the contents of <paramref name="solution"/> with the offset result, holes nested.</summary>
        public void Execute(ref PolyTree solution, double delta)
        {
            var tree = new C2.PolyTree64();
            AddPending();
            _offset.Execute(delta, tree);
            if (solution == null)
                solution = new PolyTree();
            ClipperConvert.FillTree(solution, tree, null);
        }
    }
}

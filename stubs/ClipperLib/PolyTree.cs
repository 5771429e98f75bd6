// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System.Collections.Generic;

namespace ClipperLib
{
    /// <summary>A node of a clipping result: a contour with its child contours.</summary>
    public class PolyNode
    {
        public List<IntPoint> Contour { get; } = new List<IntPoint>();

        public List<PolyNode> Childs { get; } = new List<PolyNode>();

        public PolyNode Parent { get; internal set; }

        /// <summary>Taken from Clipper2's PolyPath64.IsHole.</summary>
        public bool IsHole { get; internal set; }

        /// <summary>True for an open path (a clipped line), which sits directly under the root.</summary>
        public bool IsOpen { get; internal set; }

        public int ChildCount => Childs.Count;

        internal void AddChild(PolyNode child)
        {
            child.Parent = this;
            Childs.Add(child);
        }
    }

    /// <summary>The root of a clipping result; the root itself has no contour.</summary>
    public class PolyTree : PolyNode
    {
        /// <summary>Number of all nodes below the root, open paths included.</summary>
        public int Total => CountBelow(this);

        public void Clear() => Childs.Clear();

        private static int CountBelow(PolyNode node)
        {
            var count = 0;
            foreach (var child in node.Childs)
                count += 1 + CountBelow(child);
            return count;
        }
    }
}

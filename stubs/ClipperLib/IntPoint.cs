// Stand-in for the old ClipperLib (Clipper 6) API, built over the Clipper2 2.0.0 package.
using System;

namespace ClipperLib
{
    /// <summary>Integer point; X is usually longitude and Y latitude, scaled.</summary>
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;

        /// <summary>Carried only for callers that pass it; Clipper2 2.0.0 has no Z, so results have Z = 0.</summary>
        public long Z;

        public IntPoint(long x, long y) : this(x, y, 0L) { }

        public IntPoint(long x, long y, long z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>Truncates toward zero, like a (long) cast.</summary>
        public IntPoint(double x, double y) : this((long)x, (long)y, 0L) { }

        /// <summary>Truncates toward zero, like a (long) cast.</summary>
        public IntPoint(double x, double y, double z) : this((long)x, (long)y, (long)z) { }

        /// <summary>Compares X and Y only.</summary>
        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);

        public bool Equals(IntPoint other) => this == other;

        public override bool Equals(object obj) => obj is IntPoint other && this == other;

        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

        public override string ToString() => X + "," + Y;
    }

    /// <summary>Integer rectangle.</summary>
    public struct IntRect
    {
        public long left;
        public long top;
        public long right;
        public long bottom;

        public IntRect(long l, long t, long r, long b)
        {
            left = l;
            top = t;
            right = r;
            bottom = b;
        }
    }
}

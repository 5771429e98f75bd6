using System;

namespace LorroZo.Models.Mosaic
{
    /// <summary>
    /// The across-track span of one side of a sidescan segment that is drawn, in metres from the
    /// track: from lower_limit out to upper_limit.
    /// </summary>
    public struct SidescanRange : IEquatable<SidescanRange>
    {
        /// <summary>
        /// The whole swath, however wide it is.
        /// </summary>
        public static readonly SidescanRange MaxValue = new SidescanRange(0.0, double.MaxValue);

        public readonly double lower_limit;
        public readonly double upper_limit;

        public SidescanRange(double lower, double upper)
        {
            lower_limit = lower;
            upper_limit = upper;
        }

        public bool Equals(SidescanRange other)
        {
            return lower_limit == other.lower_limit && upper_limit == other.upper_limit;
        }

        public override bool Equals(object obj)
        {
            return obj is SidescanRange && Equals((SidescanRange)obj);
        }

        public override int GetHashCode()
        {
            return lower_limit.GetHashCode() ^ upper_limit.GetHashCode();
        }

        public static bool operator ==(SidescanRange a, SidescanRange b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(SidescanRange a, SidescanRange b)
        {
            return !a.Equals(b);
        }
    }
}

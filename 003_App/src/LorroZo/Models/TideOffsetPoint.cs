using System;

namespace LorroZo.Models
{
    /// <summary>
    /// One user tide offset: the water level in centimetres at a time. Points sort by time.
    /// </summary>
    public class TideOffsetPoint : IComparable<TideOffsetPoint>
    {
        public DateTimeOffset Time { get; set; }

        public double Depth_cm { get; set; }

        public int CompareTo(TideOffsetPoint other)
        {
            return other == null ? 1 : Time.CompareTo(other.Time);
        }
    }
}

using System.Collections.Generic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The time ranges of a mosaic segment that are drawn and cropped to. A segment keeps one
    /// visible window, so there is one range.
    /// </summary>
    public sealed class RangeFilter
    {
        public sealed class Range
        {
            public int Start { get; }

            public int End { get; }

            public Range(int start, int end)
            {
                Start = start;
                End = end;
            }
        }

        private readonly List<Range> ranges = new List<Range>();

        public RangeFilter(int start, int end)
        {
            ranges.Add(new Range(start, end));
        }

        public IEnumerable<Range> GetRanges() => ranges;
    }
}

/*
 * Cuts lines into consecutive chunks of at most pointCount points, each chunk a new PolyLine of
 * cloned points. Neighbouring chunks share no point, so the segment from one chunk's last point to
 * the next chunk's first point is in neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Core.Geo.Operations
{
    public static class PolyLineSplitter
    {
        public static List<PolyLine> SplitPolyLine(PolyLine polyLine, int pointCount)
        {
            // Null or empty input gives null rather than an empty list.
            if (polyLine == null || !polyLine.Any()) return null;
            var list = polyLine.ToList();

            var splitPolylines = new List<PolyLine>();

            for (int startIndex = 0; startIndex < list.Count; startIndex += pointCount)
            {
                // Example: 10 points with pointCount 4 give chunks starting at 0, 4 and 8, holding
                // 4, 4 and 2 points; pointCount must be at least 1 for the loop to advance.
                var count = Math.Min(list.Count - startIndex, pointCount);

                splitPolylines.Add(new PolyLine(list.GetRange(startIndex, count)));
            }

            return splitPolylines;
        }

        public static List<PolyLine> SplitPolyLines(List<PolyLine> polyLines, int pointCount)
        {
            if (polyLines == null || !polyLines.Any()) return null;
            var modifiedPolyLines = new List<PolyLine>();
            foreach (var polyLine in polyLines)
            {
                var splitPolylines = SplitPolyLine(polyLine, pointCount);
                if (splitPolylines != null) modifiedPolyLines.AddRange(splitPolylines);
            }

            // Also null when every input line was null or empty.
            return modifiedPolyLines.Any() ? modifiedPolyLines : null;
        }
    }
}

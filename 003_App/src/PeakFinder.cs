/*
 * Finds up to five local maxima per column of a smoothed depth-column grid. The grid is smoothed
 * with a window set by the smoothing distance. A row counts as a peak when its value is higher
 * than the average of its two rows above and also higher than the average of its two rows below.
 * Each column's candidates are then sorted and trimmed.
 */
using System;
using System.Collections.Generic;

internal sealed class PeakFinder : ComponentHolderBase
{
    private readonly int _padding;

    internal PeakFinder(ColumnBuilder layer, float smoothing_metres) : base(layer)
    {
        // The padding is at least 3 columns; for example, if the conversion gives 1, the padding
        // is 3 and the smoothing half-width is 3 / 2 = 1.
        _padding = Math.Max(3, layer.MetersToColumnMax(smoothing_metres));
    }

    internal List<DepthSample3>[] FindPeaks()
    {
        float[,] smoothed = RasterFilters.SmoothGrid(Component.Columns, _padding / 2, true);
        // Result slots are indexed from the left extent, so column L maps to index 0.
        List<DepthSample3>[] peaks = new List<DepthSample3>[Component.GetSpanWidth()];

        for (int column = Component.GetLeftExtent(); column < Component.GetCenterExtent(); column++)
        {
            var candidates = new List<DepthSample3>();
            // Rows 2 to 253 keep row−2 and row+2 inside 0 to 255.
            for (int row = 2; row < 254; row++)
            {
                float value = smoothed[row, column];
                // Both comparisons are strict, so a flat top whose neighbour averages equal the
                // value is not a peak.
                if ((smoothed[row - 2, column] + smoothed[row - 1, column]) / 2f < value &&
                    (smoothed[row + 1, column] + smoothed[row + 2, column]) / 2f < value)
                {
                    candidates.Add(new DepthSample3(Component.ColumnToMeters(row), value, value));
                }
            }

            // The order comes from DepthSample3's own comparison, and only the first five after
            // sorting are kept.
            candidates.Sort();
            peaks[column - Component.GetLeftExtent()] = candidates.GetRange(0, Math.Min(candidates.Count, 5));
        }

        return peaks;
    }
}

internal sealed class BottomLineDetector : ComponentHolderBase
{
    private readonly float smoothingDistance;

    internal BottomLineDetector(ColumnBuilder builder, float smoothing) : base(builder)
    {
        smoothingDistance = smoothing;
    }

    internal float[] DetectBottomLine()
    {
        // The window never drops below 3 rows, and half of it is passed as the smoothing radius: a
        // window of 3 gives a radius of 1, and one of 9 gives 4.
        int window = System.Math.Max(3, Component.MetersToColumnMax(smoothingDistance));
        float[,] smoothed = RasterFilters.SmoothGrid(Component.Columns, window / 2, false);
        // The kernel has six weights of 1 followed by seven of -2, so it responds most strongly at
        // a step in intensity along the column. The result is then smoothed again with a radius of
        // 3.
        float[,] filtered = RasterFilters.SmoothGrid(RasterFilters.ConvolveGrid(smoothed, new float[]{1f, 1f, 1f, 1f, 1f, 1f, -2f, -2f, -2f, -2f, -2f, -2f, -2f}), 3, false);
        // The search is limited to rows from 0.2 m up to, but not including, 2 m.
        int minRow = Component.MetersToColumn(0.2f);
        int maxRow = Component.MetersToColumn(2f);
        int left = Component.GetLeftExtent();
        // Each result is stored at its column minus the left extent, so index 0 is the left
        // extent.
        float[] result = new float[Component.GetSpanWidth()];
        for (int column = left; column < Component.GetCenterExtent(); column++)
        {
            float best = float.MinValue;
            int bestRow = -1;
            for (int row = minRow; row < maxRow; row++)
            {
                if (filtered[row, column] > best)
                {
                    best = filtered[row, column];
                    bestRow = row;
                }
            }

            // A column counts as found only when its strongest response is above zero. If no row
            // is searched, bestRow stays at -1.
            bool found = bestRow >= 0 && filtered[bestRow, column] > 0f;
            // -10000 marks a column where no bottom line was found.
            result[column - left] = found ? Component.ColumnToMeters(bestRow) : -10000f;
        }

        return result;
    }
}

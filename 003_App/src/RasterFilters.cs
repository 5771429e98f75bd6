/*
 * Filters float[x, y] rasters: a one-dimensional kernel convolution along x, and a box smoothing
 * that averages a sliding window along x and then along y while ignoring cells equal to the NoData
 * value. Each line is handled in its own Parallel.For iteration and writes only its own cells of a
 * newly allocated result array, so the input array is only read.
 */
using System;
using System.Threading.Tasks;

internal sealed class RasterFilters
{
    /// <summary>
    /// The kernel is applied along the first dimension only, without reversal. Result cells within
    /// gauss.Length/2 of either x edge stay zero; for example, a 5-tap kernel over 10 columns fills
    /// only x = 2 to 7.
    /// </summary>
    static internal float[,] ConvolveGrid(float[,] mat, float[] gauss)
    {
        float[,] result = new float[mat.GetLength(0), mat.GetLength(1)];
        var fnarrow = gauss.Length / 2;
        var xmax = mat.GetLength(0);
        var ymax = mat.GetLength(1);
        Parallel.For(0, ymax, y =>
        {
            for (int x = fnarrow; x < xmax - fnarrow; x++)
            {
                float sum = 0;
                for (int x1 = x - fnarrow; x1 < x + fnarrow + 1; x1++)
                {
                    var x2 = x1 - (x - fnarrow);
                    sum += mat[x1, y] * gauss[x2];
                }
                result[x, y] = sum;
            }
        });
        return result;
    }
    /// <summary>
    /// Averages each cell over a window of width cells to either side, first along x and then along
    /// y. With bandOnly set, the x stage is skipped and the y stage reads mat directly.
    /// </summary>
    static internal float[,] SmoothGrid(float[,] mat, int width, bool bandOnly)
    {
        var xmax = mat.GetLength(0);
        var ymax = mat.GetLength(1);
        // The full window size; for example, width 2 gives 5 cells.
        int fullWidth = (width * 2) + 1;
        float[,] filteredData;
        if (!bandOnly)
        {
            filteredData = new float[xmax, ymax];

            Parallel.For(0, ymax, y =>
            {
                for (int pass = 0; pass < 3; pass++)
                {
                    RunningAverage average = new RunningAverage();

                    // Primes the window for x = 0 with the cell itself and the width cells to its
                    // right, clipped when the line is shorter.
                    for (int x = 0; x < Math.Min(xmax, width + 1); x++)
                    {
                        average.Add(mat[x, y]);
                    }
                    int topEntry = width + 1;
                    for (int x = 0; x < xmax; x++)
                    {
                        // If every cell in the window is NoData, the output cell keeps the zero it
                        // was allocated with.
                        if (average.GetCount() > 0)
                        {
                            filteredData[x, y] = average.GetAverage();
                        }
                        // topEntry counts the cells added so far, and the left cell is dropped
                        // only once the window is full. With width 1, x = 0 averages cells 0 to 1,
                        // x = 1 cells 0 to 2, and x = 2 cells 1 to 3.
                        if (topEntry >= fullWidth && x - width >= 0)
                        {
                            average.Remove(mat[x - width, y]);
                        }
                        // Near the far end no cell is added, so the window shrinks instead of
                        // sliding.
                        if (x + width + 1 < xmax)
                        {
                            topEntry++;
                            average.Add(mat[x + width + 1, y]);
                        }
                    }
                }
            });
        }
        else
        {
            filteredData = mat;
        }
        float[,] filteredData2 = new float[xmax, ymax];
        // In this stage the lambda variable y indexes the first dimension and x indexes the
        // second.
        Parallel.For(0, xmax, y =>
        {
            for (int pass = 0; pass < 3; pass++)
            {
                RunningAverage average = new RunningAverage();
                for (int x = 0; x < Math.Min(ymax, width + 1); x++)
                {
                    average.Add(filteredData[y, x]);
                }
                int topEntry = width + 1;
                for (int x = 0; x < ymax; x++)
                {
                    if (average.GetCount() > 0)
                    {
                        filteredData2[y, x] = average.GetAverage();
                    }
                    if (topEntry >= fullWidth && x - width >= 0)
                    {
                        average.Remove(filteredData[y, x - width]);
                    }
                    if (x + width + 1 < ymax)
                    {
                        topEntry++;
                        average.Add(filteredData[y, x + width + 1]);
                    }
                }
            }
        });
        return filteredData2;
    }

    /// <summary>
    /// Keeps the sum and count of a sliding window, skipping NoData on both Add and Remove so the
    /// two stay balanced.
    /// </summary>
    internal sealed class RunningAverage
    {
        /// <summary>
        /// Cells exactly equal to this value are treated as missing.
        /// </summary>
        private const float NoData = -100000f;

        private float _sum;
        private int _count;

        internal float GetSum()
        {
            return _sum;
        }

        internal void SetSum(float value)
        {
            _sum = value;
        }

        internal int GetCount()
        {
            return _count;
        }

        internal void SetCount(int value)
        {
            _count = value;
        }

        internal float GetAverage()
        {
            if (GetCount() > 0)
            {
                return GetSum() / GetCount();
            }
            // An empty window averages to zero.
            return 0f;
        }

        internal void Add(float value)
        {
            if (value != NoData)
            {
                SetCount(GetCount() + 1);
                SetSum(GetSum() + value);
            }
        }

        internal void Remove(float value)
        {
            if (value != NoData)
            {
                SetCount(GetCount() - 1);
                SetSum(GetSum() - value);
            }
        }
    }
}

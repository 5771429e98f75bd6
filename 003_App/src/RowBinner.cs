/*
 * Divides rows into bins of 512: the constructor fixes the bin count from a row count, and the
 * helpers map a float position to its bin and to its offset inside that bin.
 */
using System.Collections.Generic;

internal sealed class RowBinner
{
    private const int BinSize = 512;

    private List<int> _binIndices;
    private int _binCount;

    internal RowBinner(int rowCount)
    {
        SetBinCount(CalculateBinCount(rowCount));
    }

    internal List<int> GetBinIndices() => _binIndices;

    internal void SetBinIndices(List<int> binIndices)
    {
        _binIndices = binIndices;
    }

    internal int GetBinCount() => _binCount;

    private void SetBinCount(int binCount)
    {
        _binCount = binCount;
    }

    internal int GetBinIndexForValue(float value)
    {
        return (int)(value / BinSize);
    }

    internal int GetOffsetInBin(float value)
    {
        // E.g. 1300 gives bin 2 and offset 1300 - 1024 = 276.
        return (int)(value - (int)(value / BinSize) * BinSize);
    }

    private int CalculateBinCount(int rowCount)
    {
        // Rounds up, so 1025 rows need 3 bins and 1024 need 2.
        int bins = rowCount / BinSize;
        if (rowCount % BinSize != 0)
            bins++;
        return bins;
    }
}

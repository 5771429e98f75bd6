/*
 * Builds a bin-by-row grid of intensities for one sample plus its neighbouring samples on each
 * side. The constructor finds the sample in the list, then BuildColumns walks backwards and
 * forwards from it, adding whole samples until each side reaches the neighbour row limit, and
 * records the extents where the sample's own rows begin and end. FillColumns then reads each
 * included sample's block into the grid in list order, replacing noise with NoData. The metre and
 * column conversions scale by the sample's maximum range.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Builds a grid of sonar intensity columns from a sample and its neighbouring samples.
/// </summary>
internal sealed class ColumnBuilder
{
    #region Class Variables

    /// <summary>Number of bins in each sonar row.</summary>
    private const int BinCount = 256;

    /// <summary>Number of neighbouring rows collected on each side of the sample.</summary>
    private const int NeighbourRowLimit = 400;

    /// <summary>Intensities at or below this value are treated as noise.</summary>
    private const byte NoiseThreshold = 20;

    /// <summary>Value written where there is no usable data.</summary>
    private const float NoData = -100000f;

    /// <summary>
    /// The main sample's MaxRange, used to convert between columns and metres.
    /// </summary>
    private readonly float _range;
    private readonly SonarSample _sample;
    /// <summary>
    /// Indexed [bin, row]; the row axis covers every included sample.
    /// </summary>
    internal readonly float[,] Columns;
    private readonly string _directory;
    /// <summary>
    /// Row index where the main sample's rows begin; -1 when the index was out of range.
    /// </summary>
    private int _leftExtent;
    /// <summary>
    /// Row index just past the main sample's rows.
    /// </summary>
    private int _centerExtent;
    /// <summary>
    /// Running row total, starting at zero and growing as each sample is added.
    /// </summary>
    private int _columnCount;

    #endregion

    #region Constructor

    internal ColumnBuilder(SonarSample sample, List<SonarSample> samples, string directory)
    {
        _directory = directory;
        _sample = sample;
        // IndexOf returns -1 when the sample is not in the list, and the constructor then throws.
        int index = samples.IndexOf(sample);
        if (index < 0)
        {
            throw new Exception(StringTable.Lookup(303897587));
        }
        Columns = BuildColumns(samples, index);
        _range = (float)sample.MaxRange;
        if (Columns == null)
        {
            throw new Exception(StringTable.Lookup(303897490));
        }
    }

    #endregion

    #region Methods

    internal int GetLeftExtent()
    {
        return _leftExtent;
    }

    private void SetLeftExtent(int value)
    {
        _leftExtent = value;
    }

    internal int GetCenterExtent()
    {
        return _centerExtent;
    }

    private void SetCenterExtent(int value)
    {
        _centerExtent = value;
    }

    internal int GetColumnCount()
    {
        return _columnCount;
    }

    private void SetColumnCount(int value)
    {
        _columnCount = value;
    }

    internal int GetSpanWidth()
    {
        // The main sample's row count; for example, left 300 and center 420 give 120.
        return GetCenterExtent() - GetLeftExtent();
    }

    internal int GetSampleAt(int index)
    {
        return _sample.GetLineOrder(index);
    }

    internal float ColumnToMeters(int column)
    {
        // For example, column 128 at range 50 gives 128 / 256 * 50 = 25 metres.
        return column / 256f * _range;
    }

    internal int MetersToColumn(float meters)
    {
        // Clamped to 0..256; at range 50, 25 m gives 128 and 60 m gives 307, which is clamped to
        // 256.
        return Math.Max(0, Math.Min(BinCount, (int)(meters / _range * 256f)));
    }

    internal int MetersToColumnMax(float meters)
    {
        // Only the upper end is clamped, so negative metres give a negative column.
        return Math.Min((int)(256f / _range * meters), BinCount);
    }

    internal float[,] BuildColumns(List<SonarSample> samples, int index)
    {
        if (index < 0 || index >= samples.Count)
        {
            SetLeftExtent(-1);
            SetCenterExtent(-1);
            return null;
        }

        float range = (float)samples[index].MaxRange;
        var included = new SortedSet<int>();

        // Rows before the sample
        int rows = 0;
        // Whole samples are added, so a side can pass the limit; with 150-row samples the loop
        // stops after three samples, at 450 rows.
        for (int i = index - 1; i >= 0; i--)
        {
            included.Add(i);
            rows += samples[i].RecordCount;
            SetColumnCount(GetColumnCount() + samples[i].RecordCount);
            if (rows >= NeighbourRowLimit)
            {
                break;
            }
        }
        SetLeftExtent(GetColumnCount());

        // The sample itself
        included.Add(index);
        SetColumnCount(GetColumnCount() + samples[index].RecordCount);
        SetCenterExtent(GetColumnCount());

        // Rows after the sample
        rows = 0;
        for (int i = index + 1; i < samples.Count; i++)
        {
            included.Add(i);
            rows += samples[i].RecordCount;
            SetColumnCount(GetColumnCount() + samples[i].RecordCount);
            if (rows >= NeighbourRowLimit)
            {
                break;
            }
        }

        var columns = new float[BinCount, GetColumnCount()];
        int offset = 0;
        // SortedSet yields indices in ascending order, so rows are laid out in list order and
        // match the extents recorded above.
        foreach (int i in included)
        {
            FillColumns(columns, offset, range, samples[i]);
            offset += samples[i].RecordCount;
        }
        return columns;
    }

    private void FillColumns(float[,] columns, int offset, float range, SonarSample sample)
    {
        // When no reader is found, this sample's rows keep the array default of 0 rather than
        // NoData.
        BlockReader reader = FileLocator.OpenReader(sample.FileName, _directory);
        if (reader == null)
        {
            return;
        }

        byte[] data = reader.ReadBlock(sample, BinCount, sample.RecordCount);
        for (int row = 0; row < sample.RecordCount; row++)
        {
            for (int bin = 0; bin < BinCount; bin++)
            {
                // Rescales by the main range over this sample's range; main 50 and sample 100 map
                // bin 200 to 100, while main 100 and sample 50 map it to 400, which becomes
                // NoData.
                int source = (int)(range / sample.MaxRange * bin);
                if (source >= 0 && source < BinCount)
                {
                    byte value = data[row * BinCount + source];
                    // Values at or below the noise threshold become NoData, and the rest are
                    // stored as floats.
                    columns[bin, row + offset] = value > NoiseThreshold ? value : NoData;
                }
                else
                {
                    columns[bin, row + offset] = NoData;
                }
            }
        }
    }

    #endregion
}

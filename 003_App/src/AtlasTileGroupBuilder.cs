/*
 * Runs detectors over every sonar sample of a data set and turns the results into two TileGroupSet
 * objects, one from layout groups and one from peak groups. The constructor builds both sets first
 * and then selects the point, line, band and alternate lists that the getters return.
 */
using System.Collections.Generic;

internal sealed class AtlasTileGroupBuilder
{
    private TileGroupSet _tileGroups;
    private TileGroupSet _peakTileGroups;
    private readonly SounderDataSet _dataSet;
    private readonly SonarFile _sonarFile;
    private List<DepthSample2> _pointGroups;
    private List<DepthSample2> _lineGroups;
    private List<DepthSample2> _alternateGroups;
    private List<DepthSample2> _bandGroups;
    private List<DepthSample2> _extraGroups;

    internal AtlasTileGroupBuilder(SonarFile sonarFile, SounderDataSet dataSet)
    {
        _sonarFile = sonarFile;
        _dataSet = dataSet;
        // Must run before the selections below, because they read the sets it creates.
        BuildGroups();
        // Selector 0 of the layout set gives point groups and selector 1 gives line groups; band
        // groups come from the set's own Band value.
        SetPointGroups(_tileGroups.SelectGroups(0));
        SetLineGroups(_tileGroups.SelectGroups(1));
        SetBandGroups(_tileGroups.SelectBandGroups(_tileGroups.Band));
        // Alternate groups come from the peak set, not the layout set.
        SetAlternateGroups(_peakTileGroups.SelectGroups(0));
    }

    internal List<DepthSample2> GetPointGroups()
    {
        return _pointGroups;
    }

    private void SetPointGroups(List<DepthSample2> value)
    {
        _pointGroups = value;
    }

    internal List<DepthSample2> GetLineGroups()
    {
        return _lineGroups;
    }

    private void SetLineGroups(List<DepthSample2> value)
    {
        _lineGroups = value;
    }

    internal List<DepthSample2> GetAlternateGroups()
    {
        return _alternateGroups;
    }

    private void SetAlternateGroups(List<DepthSample2> value)
    {
        _alternateGroups = value;
    }

    internal List<DepthSample2> GetBandGroups()
    {
        return _bandGroups;
    }

    private void SetBandGroups(List<DepthSample2> value)
    {
        _bandGroups = value;
    }

    internal List<DepthSample2> GetExtraGroups()
    {
        return _extraGroups;
    }

    /// <summary>
    /// Calling this again replaces both sets but leaves the lists chosen in the constructor as they
    /// were.
    /// </summary>
    internal void BuildGroups()
    {
        var bottomDepths = new List<float>();
        var sampleValues = new List<float>();
        var layoutGroups = new List<List<DepthSample3>>();
        var peakGroups = new List<List<DepthSample3>>();

        foreach (SonarSample sample in _dataSet.GetPoints())
        {
            // Each column is built from one sample plus the whole point list and the sonar file
            // name.
            var column = new ColumnBuilder(sample, _dataSet.GetPoints(), _sonarFile.FullFilename);

            var bottomLineDetector = new BottomLineDetector(column, 2f);
            bottomDepths.AddRange(bottomLineDetector.DetectBottomLine());

            var layoutPass = new ItemLayoutPass(column, 0.3f);
            layoutGroups.AddRange(layoutPass.FindGroups());

            var peakFinder = new PeakFinder(column, 1f);
            peakGroups.AddRange(peakFinder.FindPeaks());

            // Adds one line-order value per record, so sampleValues grows by RecordCount for each
            // sample.
            for (int index = 0; index < sample.RecordCount; index++)
            {
                sampleValues.Add((float)sample.GetLineOrder(index));
            }
        }

        // Both sets share the same sample values and bottom depths and differ only in the groups
        // passed.
        _peakTileGroups = new TileGroupSet(sampleValues.ToArray(), bottomDepths.ToArray(), peakGroups.ToArray());
        _tileGroups = new TileGroupSet(sampleValues.ToArray(), bottomDepths.ToArray(), layoutGroups.ToArray());
    }
}

/*
 * Holds one sonar channel's file name, type and frequency, and passes each record to a list of
 * processors chosen at construction. IncludeMosaic adds a primary processor and a history
 * recorder. RecordingProcessors adds a type-specific navigation recorder and filter, plus a
 * history recorder only when mosaic processors were not requested, so at most one history recorder
 * exists. ProcessRecord binds a record to every non-null processor in the order they were added,
 * and FinishProcessing unbinds them all.
 */
using System.Collections.Generic;
using LorroZo.Core;

internal sealed class SonarChannel
{
    private readonly string _filename;
    private readonly eSonarType _type;
    private readonly int _freq;
    private readonly List<IVisualBinder> _processors;
    private readonly SonarRecorder _navigationProcessor;
    private readonly PrimaryProcessor _primaryProcessor;
    private readonly SegmentedHistogram _secondaryProcessor;
    private readonly SonarHistoryRecorder _logProcessor;

    public SonarChannel(eSonarType type, string filename, int freq, bool IncludeMosaic = true, bool RecordingProcessors = false)
    {
        _type = type;
        _filename = filename;
        _freq = freq;
        _processors = new List<IVisualBinder>();
        if (IncludeMosaic)
        {
            // The processor is kept both in its own field for the getters and in the list that
            // ProcessRecord walks.
            _processors.Add(_primaryProcessor = new PrimaryProcessor());
            _processors.Add(_logProcessor = new SonarHistoryRecorder(type));
        }

        if (RecordingProcessors)
        {
            _processors.Add(_navigationProcessor = SonarProfileFactory.Create(type));
            _processors.Add(_secondaryProcessor = SonarFilterFactory.CreateFilter(type));
            if (!IncludeMosaic)
            {
                _processors.Add(_logProcessor = new SonarHistoryRecorder(type));
            }
        }
    }

    public string Filename
    {
        get { return _filename; }
    }

    public eSonarType GetSonarType() => _type;

    public int Frequency
    {
        get
        {
            return _freq;
        }
    }

    /// <summary>
    /// Each getter returns null when the constructor flags did not create its processor. Only
    /// RecordingProcessors creates the navigation and secondary processors.
    /// </summary>
    public SonarRecorder GetNavigationProcessor()
    {
        return _navigationProcessor;
    }

    public PrimaryProcessor GetPrimaryProcessor()
    {
        return _primaryProcessor;
    }

    public SegmentedHistogram GetSecondaryProcessor()
    {
        return _secondaryProcessor;
    }

    public SonarHistoryRecorder GetLogProcessor()
    {
        return _logProcessor;
    }

    public void ProcessRecord(SonarRecord record)
    {
        foreach (var processor in _processors)
        {
            // Null entries in the list are skipped instead of being called.
            if (processor != null) processor.Bind(record);
        }
    }

    public void FinishProcessing()
    {
        foreach (var processor in _processors)
        {
            if (processor != null) processor.Unbind();
        }
    }
}

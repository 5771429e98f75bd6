/*
 * Groups valid sonar records into segments for the display channel of a sonar type, and publishes
 * them keyed by that channel on Unbind.
 */
using LorroZo.Core;
using System;
using System.Collections.Generic;

internal class SonarRecorder : IVisualBinder
{
    private readonly eSonarChannel displayChannel;
    protected List<SonarSample> channelSegments;
    private SonarSample currentSegment;
    public Dictionary<eSonarChannel, List<SonarSample>> ChannelSegments;

    internal SonarRecorder(eSonarType sonarType)
    {
        displayChannel = eSonarTypeExtension.display_channel_for_channel(sonarType);
        channelSegments = new List<SonarSample>();
    }

    public void Bind(SonarRecord record)
    {
        // Invalid records are dropped without touching the current segment.
        if (record.GetIsValid())
            AddRecord(record);
    }

    public virtual void Unbind()
    {
        ChannelSegments = new Dictionary<eSonarChannel, List<SonarSample>>
        {
            [displayChannel] = channelSegments
        };
    }

    private void AddRecord(SonarRecord record)
    {
        if (currentSegment != null)
            currentSegment.EndTime = record.GetChannel();

        // A new segment starts for the first record, when range or width strays beyond the
        // segment's tolerance from its minimum, or after 512 records. For example, the 513th
        // similar record opens a second segment.
        if (currentSegment == null
            || Math.Abs(currentSegment.MinRange - record.GetRange()) > currentSegment.RangeTolerance
            || Math.Abs(currentSegment.MinWidth - record.GetWidth()) > currentSegment.WidthTolerance
            || currentSegment.RecordCount >= 512)
        {
            channelSegments.Add(currentSegment = new SonarSample(record));
        }

        currentSegment.MinWidth = Math.Min(currentSegment.MinWidth, record.GetWidth());
        currentSegment.MinRange = Math.Min(currentSegment.MinRange, record.GetRange());
        // Every sixteenth record, counted before the increment, adds an index entry pairing that
        // count with the record's channel value.
        if (currentSegment.RecordCount % 16 == 0)
            currentSegment.Segments.Add(new Tuple<int, int>(currentSegment.RecordCount, record.GetChannel()));

        currentSegment.RecordCount++;
        currentSegment.RawRecords.Add(record.GetRawData());
    }
}

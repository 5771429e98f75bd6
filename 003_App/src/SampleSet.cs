using System.Collections.Generic;

/// <summary>
/// The time and range bounds of a channel's samples: the earliest start, the latest end, the
/// nearest and the farthest range. No samples give zeros.
/// </summary>
public sealed class SampleSet
{
    private readonly int minOffset;

    private readonly int maxOffset;

    private readonly double minimumRange;

    public SampleSet(List<SonarSample> samples)
    {
        if (samples.Count == 0)
            return;
        minOffset = samples[0].StartTime;
        maxOffset = samples[0].EndTime;
        minimumRange = samples[0].MinRange;
        MaxRange = samples[0].MaxRange;
        foreach (SonarSample sample in samples)
        {
            minOffset = System.Math.Min(minOffset, sample.StartTime);
            maxOffset = System.Math.Max(maxOffset, sample.EndTime);
            minimumRange = System.Math.Min(minimumRange, sample.MinRange);
            MaxRange = System.Math.Max(MaxRange, sample.MaxRange);
        }
    }

    public double MaxRange { get; private set; }

    public int GetMinOffset()
    {
        return minOffset;
    }

    public int GetMaxOffset()
    {
        return maxOffset;
    }

    public int GetOffsetSpan()
    {
        return GetMaxOffset() - GetMinOffset();
    }

    public double GetMinimumRange()
    {
        return minimumRange;
    }

    public double GetSonarDataLength()
    {
        return MaxRange - GetMinimumRange();
    }
}

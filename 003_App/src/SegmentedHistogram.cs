/*
 * Counts how often each byte level occurs in each of BucketCount buckets, 100 by default, and
 * turns each bucket's counts into a tone curve. Subclasses feed values through Accumulate, which
 * also tracks the highest bucket seen. Unbind builds the curves and CreateSnapshot packages them,
 * so segments stay null until Unbind or RebuildSegments has run.
 */
using System;

public abstract class SegmentedHistogram : IVisualBinder
{
    public int[,] Counts;
    public int BucketCount;
    private ToneCurve[] segments;
    private int depth;
    private int cursor;

    public abstract void Bind(SonarRecord record);

    protected SegmentedHistogram(int depth)
    {
        SetDepth(depth);
        BucketCount = 100;
        SetCursor(0);
        Counts = new int[BucketCount, 256];
    }

    public ToneCurve[] GetSegments()
    {
        return segments;
    }

    private void SetSegments(ToneCurve[] value)
    {
        segments = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    private void SetDepth(int value)
    {
        depth = value;
    }

    public int GetCursor()
    {
        return cursor;
    }

    protected void SetCursor(int value)
    {
        cursor = value;
    }

    public void Unbind()
    {
        RebuildSegments(Counts);
    }

    protected void RebuildSegments(int[,] counts)
    {
        SetSegments(new ToneCurve[BucketCount]);
        for (int i = 0; i < BucketCount; i++)
        {
            GetSegments()[i] = new ToneCurve(GetDepth(), counts, i);
        }
        foreach (ToneCurve curve in GetSegments())
        {
            // Every curve, including the one at index 4, is rescaled against bucket 4's curve
            // points, so BucketCount must be at least 5.
            curve.Rescale(GetSegments()[4].GetCurvePoints());
        }
    }

    protected int BucketIndex(double value)
    {
        // Values are clamped to 0..BucketCount-1 and truncated; with 100 buckets, 42.9 gives 42,
        // -3 gives 0 and 150 gives 99.
        return (int)Math.Max(0.0, Math.Min(BucketCount - 1, value));
    }

    protected void Accumulate(int[,] counts, byte level, double value)
    {
        int bucket = BucketIndex(value);
        SetCursor(Math.Max(bucket, GetCursor()));
        counts[bucket, level]++;
    }

    public ColourLookupTable CreateSnapshot()
    {
        return new ColourLookupTable(GetDepth(), GetCursor(), 1, GetSegments());
    }
}

/*
 * Holds a ColumnBuilder, an ItemBuckets and a float array passed to its constructor;
 * CollectSamples returns a new DepthSample2 list, created between the start and stop of a
 * Stopwatch.
 */
using System.Collections.Generic;

internal sealed class SampleSelector
{
    private readonly float[] upper = null;

    private readonly ItemBuckets _buckets;
    private readonly ColumnBuilder _columns;

    internal SampleSelector(ColumnBuilder columns, ItemBuckets buckets, float[] f)
    {
        _columns = columns;
        _buckets = buckets;
        upper = f;
    }

    internal List<DepthSample2> CollectSamples(FloatRange range)
    {
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();

        List<DepthSample2> list = new List<DepthSample2>();

        stopwatch.Stop();

        return list;

    }
}

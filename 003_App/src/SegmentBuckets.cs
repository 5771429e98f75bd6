/*
 * Groups DepthSample2 values by an integer band index, using an array of lists where each band's
 * list is created on first use.
 */
using System.Collections.Generic;

internal sealed class SegmentBuckets
{
    private List<DepthSample2>[] buckets;
    private List<DepthSample2>[] bucketLists;

    internal SegmentBuckets(int bucketCount)
    {
        buckets = new List<DepthSample2>[bucketCount];
        SetBuckets(buckets);
    }

    internal List<DepthSample2>[] GetBuckets()
    {
        return bucketLists;
    }

    private void SetBuckets(List<DepthSample2>[] value)
    {
        bucketLists = value;
    }

    internal void AddToBucket(int depthBand, DepthSample2 data)
    {
        // A band's list is created the first time something is added to it, so bands that were
        // never used stay null in the array GetBuckets returns.
        if (GetBuckets()[depthBand] == null)
        {
            GetBuckets()[depthBand] = new List<DepthSample2>();
        }

        GetBuckets()[depthBand].Add(data);
    }
}

/*
 * Collects DepthSample3 items into one list per column of a ColumnBuilder and reads, for each
 * column, a value from the list's first item after sorting. Lists are created on first use, and a
 * column that never received an item reports -10000.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemBuckets {
    private readonly ColumnBuilder columnBuilder;

    internal readonly int bucketCount;
    private readonly List<DepthSample3>[] buckets;

    internal ItemBuckets(ColumnBuilder builder) {
        columnBuilder = builder;
        bucketCount = builder.GetColumnCount();
        buckets = new List<DepthSample3>[bucketCount];
    }

    internal List<DepthSample3>[] GetBuckets() {
        return buckets;
    }

    /// <summary>
    /// index must lie between 0 and bucketCount - 1; outside that range the array access throws.
    /// </summary>
    internal void AddToBucket(int index, DepthSample3 sample) {
        if (GetBuckets()[index] == null) {
            GetBuckets()[index] = new List<DepthSample3>();
        }
        GetBuckets()[index].Add(sample);
    }

    internal void SortBuckets() {
        for (int index = 0; index < bucketCount; index++) {
            if (GetBuckets()[index] != null) {
                GetBuckets()[index].Sort();
            }
        }
    }

    internal float[] GetMinValues() {
        // Sorting every bucket first puts each list's smallest item, by DepthSample3's own
        // ordering, at position 0; GetMaxValues sorts the same way and reads position 0 too,
        // taking Depth instead of Priority.
        SortBuckets();
        float[] values = new float[bucketCount];
        for (int index = 0; index < bucketCount; index++) {
            if (GetBuckets()[index] != null && GetBuckets()[index].Count > 0) {
                values[index] = GetBuckets()[index][0].Priority;
            } else {
                values[index] = -10000f;
            }
        }
        return values;
    }

    internal float[] GetMaxValues() {
        SortBuckets();
        float[] values = new float[bucketCount];
        for (int index = 0; index < bucketCount; index++) {
            if (GetBuckets()[index] != null && GetBuckets()[index].Count > 0) {
                values[index] = GetBuckets()[index][0].Depth;
            } else {
                values[index] = -10000f;
            }
        }
        return values;
    }
}

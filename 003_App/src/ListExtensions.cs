using System;
using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// The standard binary search over a list sorted in the comparer's order. A match returns its
    /// index; with duplicates, whichever index is hit first is returned. A miss returns the bitwise
    /// complement of the insertion point, for example ~2 = -3 when the item belongs at index 2. An
    /// empty list gives ~0 = -1.
    /// </summary>
    public static int BinarySearch<TItem, TSearch>(this IList<TItem> list, TSearch searchItem, Func<TSearch, TItem, int> comparer)
    {
        if (list == null)
        {
            throw new ArgumentNullException("list");
        }
        if (comparer == null)
        {
            throw new ArgumentNullException("comparer");
        }
        var low = 0;
        var high = list.Count - 1;
        while (low <= high)
        {
            // Written this way rather than (low+high)/2 so the sum of two large indices can't
            // overflow.
            var index = low + (high - low) / 2;
            var comparison = comparer(searchItem, list[index]);
            if (comparison < 0)
            {
                high = index - 1;
            }
            else
            {
                if (comparison <= 0)
                {
                    return index;
                }
                low = index + 1;
            }
        }
        return ~low;
    }

    public static int BinarySearch<TItem>(this IList<TItem> list, TItem item)
    {
        return list.BinarySearch(item, Comparer<TItem>.Default);
    }

    public static int BinarySearch<TItem>(this IList<TItem> list, TItem item, IComparer<TItem> comparer)
    {
        return list.BinarySearch(item, new Func<TItem, TItem, int>(comparer.Compare));
    }
}

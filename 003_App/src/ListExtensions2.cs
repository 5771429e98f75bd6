/*
 * Binary search driven by a comparison delegate; the list must already be sorted by that same
 * comparison. A miss returns default(T).
 */
using System;
using System.Collections.Generic;

public static class ListExtensions2
{
    public static int BinarySearchBy<T>(this List<T> list, T item, Func<T, T, int> compare)
    {
        return list.BinarySearch(item, new DelegateComparer<T>(compare));
    }

    public static T FindOrDefault<T>(this List<T> list, T item, Func<T, T, int> compare)
    {
        int index = list.BinarySearchBy(item, compare);
        if (index >= 0)
            return list[index];

        return default(T);
    }
}

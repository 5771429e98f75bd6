/*
 * Adapts a two-argument comparison function into an IComparer<T> for sorting and ordered
 * collections.
 */
using System;
using System.Collections.Generic;

public sealed class DelegateComparer<T> : IComparer<T>
{
    private readonly Comparison<T> _comparison;

    public DelegateComparer(Func<T, T, int> comparison)
    {
        // A null function is rejected here, so Compare never calls a null delegate.
        if (comparison == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(303882376));
        }
        _comparison = new Comparison<T>(comparison.Invoke);
    }

    public int Compare(T x, T y)
    {
        return _comparison(x, y);
    }
}

/*
 * Holds disposables added singly or in arrays, skipping nulls, and disposes them in the order they
 * were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collects disposable objects and disposes them together.
/// </summary>
public sealed class DisposableBag : IDisposable
{
    private List<IDisposable> _items = new List<IDisposable>();

    public void Dispose()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Dispose();
        }
        // With the list cleared to null, any later Track, TrackAll or Dispose call throws a
        // NullReferenceException.
        _items = null;
    }

    public void TrackAll(IDisposable[] items)
    {
        _items.AddRange(items.Where(item => item != null));
    }

    public T Track<T>(T item) where T : IDisposable
    {
        if (item != null)
        {
            _items.Add(item);
        }
        // Returns the argument unchanged, null included, so the call can wrap an expression.
        return item;
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

/// <summary>
/// An observable collection that also tells when it was cleared, since the reset that Clear raises
/// carries no old items.
/// </summary>
public class NotifyingCollection<T> : ObservableCollection<T>
{
    public event EventHandler Cleared;

    protected override void ClearItems()
    {
        base.ClearItems();
        Cleared?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adds the items and raises one reset for them all, rather than one change per item.
    /// </summary>
    public void AddRangeAndNotify(IEnumerable<T> items)
    {
        CheckReentrancy();
        foreach (var item in items)
        {
            Items.Add(item);
        }
        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Removes the items one at a time, so each removal is raised with its item, unlike Clear.
    /// </summary>
    public void RemoveAllItems()
    {
        while (Count > 0)
        {
            RemoveAt(Count - 1);
        }
    }
}

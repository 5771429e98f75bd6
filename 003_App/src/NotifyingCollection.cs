using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

/// <summary>
/// An observable collection that also tells when it was cleared, since the reset that Clear raises
/// carries no old items, and when a property of one of its items changed (the item is the value).
/// </summary>
public class NotifyingCollection<T> : ObservableCollection<T>
{
    public event EventHandler Cleared;

    public event EventHandler<ValueChangedEventArgs> ItemPropertyChanged;

    protected override void ClearItems()
    {
        foreach (T item in this)
            Unhook(item);
        base.ClearItems();
        Cleared?.Invoke(this, EventArgs.Empty);
    }

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        Hook(item);
    }

    protected override void RemoveItem(int index)
    {
        Unhook(this[index]);
        base.RemoveItem(index);
    }

    protected override void SetItem(int index, T item)
    {
        Unhook(this[index]);
        base.SetItem(index, item);
        Hook(item);
    }

    private void Hook(T item)
    {
        if (item is INotifyPropertyChanged notifying)
            notifying.PropertyChanged += OnItemPropertyChanged;
    }

    private void Unhook(T item)
    {
        if (item is INotifyPropertyChanged notifying)
            notifying.PropertyChanged -= OnItemPropertyChanged;
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ItemPropertyChanged?.Invoke(this, new ValueChangedEventArgs(sender, e.PropertyName));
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
            Hook(item);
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

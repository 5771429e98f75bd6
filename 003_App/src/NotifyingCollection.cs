using System;
using System.Collections.ObjectModel;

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
}

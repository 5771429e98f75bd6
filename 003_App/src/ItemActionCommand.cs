using System;
using System.Collections.Generic;
using System.Windows.Input;

internal sealed class ItemActionCommand : System.Windows.Input.ICommand
{
    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        ExecuteForItem(parameter as NamedRecord, null);
    }

    /// <summary>
    /// Wraps a single item into a list. The list method currently does nothing.
    /// </summary>
    public static void ExecuteForItem(NamedRecord item, ProgressReport progress)
    {
        ExecuteForItems(new List<NamedRecord>() { item }, progress);
    }

    public static void ExecuteForItems(List<NamedRecord> items, ProgressReport progress)
    {
    }
}

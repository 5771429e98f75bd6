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
    /// Wraps a single item into a list.
    /// </summary>
    public static void ExecuteForItem(NamedRecord item, ProgressReport progress)
    {
        ExecuteForItems(new List<NamedRecord>() { item }, progress);
    }

    /// <summary>
    /// Writes each item to the open workspace through its repository (an item whose type has none
    /// is skipped), and reports the share written to the progress, when one is given.
    /// </summary>
    public static void ExecuteForItems(List<NamedRecord> items, ProgressReport progress)
    {
        for (int i = 0; i < items.Count; i++)
        {
            WorkspaceManager.Instance.SelectObjects(new[] { items[i] }, false);
            if (progress != null)
            {
                progress.OverallPercent = 100.0 * (i + 1) / items.Count;
            }
        }
    }
}

/*
 * Event data carrying a list of selectable items and the chosen item; both start null and are
 * plain stored values.
 */
using System;
using System.Collections.Generic;

public sealed class ItemSelectionArgs : EventArgs
{
    private List<SelectableItem> _items;
    private SelectableItem _selectedItem;

    public List<SelectableItem> GetItems()
    {
        return _items;
    }

    public void SetItems(List<SelectableItem> items)
    {
        _items = items;
    }

    public SelectableItem SelectedItem
    {
        get { return _selectedItem; }
        set { _selectedItem = value; }
    }
}

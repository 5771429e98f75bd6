/*
 * Event data holding one item model, which is set after construction and stays null until then.
 */
using System;

public sealed class ItemEventArgs : EventArgs
{
    private ItemModel item;

    public ItemEventArgs()
    {
    }

    public ItemModel GetItem()
    {
        return this.item;
    }

    public void SetItem(ItemModel value)
    {
        this.item = value;
    }
}

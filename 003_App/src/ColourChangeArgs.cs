/*
 * Event data pairing a refresh-needed flag with the item list holder that raised the change.
 */
using System;

public sealed class ColourChangeArgs : EventArgs
{
    public bool IsRefreshRequired;

    public ItemListHolder Source;
}

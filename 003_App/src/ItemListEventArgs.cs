/*
 * Event data carrying two independent sequences of component view models, primary and secondary;
 * each stays null until its setter is called, and each getter returns the reference it was given.
 */
using System;
using System.Collections.Generic;

public sealed class ItemListEventArgs : EventArgs
{
    private IEnumerable<ComponentViewModel> primaryItems;
    private IEnumerable<ComponentViewModel> secondaryItems;

    public IEnumerable<ComponentViewModel> GetPrimaryItems()
    {
        return primaryItems;
    }

    public void SetPrimaryItems(IEnumerable<ComponentViewModel> items)
    {
        primaryItems = items;
    }

    public IEnumerable<ComponentViewModel> GetSecondaryItems()
    {
        return secondaryItems;
    }

    public void SetSecondaryItems(IEnumerable<ComponentViewModel> items)
    {
        secondaryItems = items;
    }
}

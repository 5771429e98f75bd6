/*
 * Event data that carries the visual components added and removed in one change, as two lists.
 * Each side is filled either by copying a whole collection or by wrapping a single component. A
 * null argument leaves that side's list null rather than empty, so handlers must check for null
 * before enumerating.
 */
using System;
using System.Collections.Generic;

public sealed class AssetsChangedEventArgs : EventArgs
{
    private List<IVisualComponent> addedAssets;

    private List<IVisualComponent> removedAssets;

    public AssetsChangedEventArgs(ICollection<IVisualComponent> added, ICollection<IVisualComponent> removed)
    {
        if (added != null)
        {
            // Copies item by item into a fresh list, so later changes to the caller's collection
            // do not alter the event data; an empty collection gives an empty, non-null list.
            this.SetAddedAssets(new List<IVisualComponent>());
            foreach (var s in added)
            {
                this.GetAddedAssets().Add(s);
            }
        }

        if (removed != null)
        {
            this.SetRemovedAssets(new List<IVisualComponent>());
            foreach (var s in removed)
            {
                this.GetRemovedAssets().Add(s);
            }
        }
    }

    public AssetsChangedEventArgs(IVisualComponent added, IVisualComponent removed)
    {
        if (added != null)
        {
            this.SetAddedAssets(new List<IVisualComponent>());
            // A single non-null component becomes a one-item list.
            this.GetAddedAssets().Add(added);
        }

        if (removed != null)
        {
            this.SetRemovedAssets(new List<IVisualComponent>());
            this.GetRemovedAssets().Add(removed);
        }
    }

    public List<IVisualComponent> GetAddedAssets()
    {
        return this.addedAssets;
    }

    public void SetAddedAssets(List<IVisualComponent> value)
    {
        this.addedAssets = value;
    }

    public List<IVisualComponent> GetRemovedAssets()
    {
        return this.removedAssets;
    }

    public void SetRemovedAssets(List<IVisualComponent> value)
    {
        this.removedAssets = value;
    }
}

/*
 * Holds a set of display flags, a width and height, and a list of strings for a TideOptions
 * subclass, each exposed through a plain getter and setter pair. Setters only store the value;
 * nothing here validates input or raises change notifications, so callers that need updates must
 * signal them themselves.
 */
using System.Collections.Generic;

public sealed class DisplayOptionsState : TideOptions
{
    /// <summary>
    /// Stays null until GetItems is first called.
    /// </summary>
    private List<string> _items;

    private bool _enabled;
    private bool _highlighted;
    private bool _locked;
    private bool _visible;
    private bool _selected;
    private bool _expanded;
    private int _width;
    private int _height;
    /// <summary>
    /// Set only through SetDirty; no other member here changes it.
    /// </summary>
    private bool _dirty;
    private bool _pinned;
    private bool _hidden;

    public DisplayOptionsState() { }

    public List<string> GetItems()
    {
        // Created on first request and then returned every time, so callers add to and remove from
        // this same list directly.
        return _items ?? (_items = new List<string>());
    }

    public bool GetEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        _enabled = value;
    }

    public bool GetHighlighted()
    {
        return _highlighted;
    }

    public void SetHighlighted(bool value)
    {
        _highlighted = value;
    }

    public bool GetLocked()
    {
        return _locked;
    }

    public void SetLocked(bool value)
    {
        _locked = value;
    }

    public bool GetVisible()
    {
        return _visible;
    }

    public void SetVisible(bool value)
    {
        _visible = value;
    }

    public bool GetSelected()
    {
        return _selected;
    }

    public void SetSelected(bool value)
    {
        _selected = value;
    }

    public bool GetExpanded()
    {
        return _expanded;
    }

    public void SetExpanded(bool value)
    {
        _expanded = value;
    }

    public int GetWidth()
    {
        return _width;
    }

    public void SetWidth(int value)
    {
        _width = value;
    }

    public int GetHeight()
    {
        return _height;
    }

    public void SetHeight(int value)
    {
        _height = value;
    }

    public bool GetDirty()
    {
        return _dirty;
    }

    public void SetDirty(bool value)
    {
        _dirty = value;
    }

    public bool GetPinned()
    {
        return _pinned;
    }

    public void SetPinned(bool value)
    {
        _pinned = value;
    }

    public bool GetHidden()
    {
        return _hidden;
    }

    public void SetHidden(bool value)
    {
        _hidden = value;
    }
}

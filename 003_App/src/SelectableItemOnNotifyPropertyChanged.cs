/*
 * Holds an item's selection abilities and its current state. A requested state is accepted only
 * when its matching Can flag allows it, and Normal is always accepted. Each actual change invokes
 * the VisualAssetChanged callback and then OnPropertyChanged.
 */
using System;
using System.Collections.Generic;

public abstract class SelectableItem : NotifyPropertyChanged, IMenuProvider
{
    private bool _canSelect;
    private bool _canMouseOver;
    private bool _canDrag;
    private bool _canMultiSelect;
    private SelectedState _state;

    public enum SelectedState { Normal, MouseOver, Selected, MultiSelected, Dragging };

    protected SelectableItem()
    {

    }

    public virtual bool CanSelect
    {
        get { return _canSelect; }
        set { _canSelect = value; }
    }

    public virtual bool CanMouseOver
    {
        get { return _canMouseOver; }
        set { _canMouseOver = value; }
    }

    public virtual bool CanDrag
    {
        get { return _canDrag; }
        set { _canDrag = value; }
    }

    public virtual bool CanMultiSelect
    {
        get { return _canMultiSelect; }
        set { _canMultiSelect = value; }
    }

    public SelectedState State
    {
        get { return _state; }
        set
        {
            // A request its flag forbids is dropped silently and the state stays as it was. For
            // example, with CanDrag false, setting Dragging leaves a Selected item Selected.
            if ((value == SelectedState.Selected && CanSelect) ||
                (value == SelectedState.MultiSelected && CanMultiSelect) ||
                (value == SelectedState.MouseOver && CanMouseOver) ||
                (value == SelectedState.Dragging && CanDrag) ||
                (value == SelectedState.Normal))
            {
                // Reassigning the current state fires no notifications.
                if (_state != value)
                {
                    _state = value;
                    VisualAssetChanged?.Invoke(this);
                    OnPropertyChanged();
                }
            }
        }

    }

    public virtual bool TrySelect( bool sel )
    {
        if (!CanSelect) return false;
        // Deselecting drops to Normal even from MouseOver or Dragging. The method returns true
        // whenever CanSelect is true, whether or not the state changed.
        State = sel?SelectedState.Selected : SelectedState.Normal;
        return true;
    }

    /// <summary>
    /// Base items decline selection by extent.
    /// </summary>
    public virtual bool MultiSelect(LorroZo.Core.Geo.Geometry.GeographicExtent extent)
    {
        return false;
    }

    public virtual void Edit()
    {

    }

    public Action<SelectableItem> VisualAssetChanged { get; set; }

    /// <summary>
    /// Builds a new empty list on each call, so base items offer no menu entries.
    /// </summary>
    public virtual IEnumerable<object> ProvideMenuItems()
    {
        return new List<object>();
    }
}

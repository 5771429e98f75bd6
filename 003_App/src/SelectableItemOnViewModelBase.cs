/*
 * Base view model for items that can be selected, hovered, dragged or multi-selected, with each
 * ability gated by a virtual flag. The State setter accepts a new state only if its flag is set,
 * and it always accepts Normal. On an actual change it notifies VisualAssetChanged before raising
 * PropertyChanged for State. TrySetSelected, MultiSelect, Edit and ProvideMenuItems are
 * overridable hooks with minimal default behaviour.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public abstract class SelectableItem : ViewModelBase, lp
{
    private bool canSelect;
    private bool canMouseOver;
    private bool canDrag;
    private bool canMultiSelect;
    private SelectedState state;
    private AssetChangedHandler visualAssetChanged;

    protected SelectableItem()
        : base()
    {
    }

    public virtual bool CanSelect
    {
        get { return canSelect; }
        set
        {
            canSelect = value;
        }
    }

    public virtual bool CanMouseOver
    {
        get { return canMouseOver; }
        set
        {
            canMouseOver = value;
        }
    }

    public virtual bool CanDrag
    {
        get { return canDrag; }
        set
        {
            canDrag = value;
        }
    }

    public virtual bool CanMultiSelect
    {
        get { return canMultiSelect; }
        set
        {
            canMultiSelect = value;
        }
    }

    public SelectedState State
    {
        get
        {
            return state;
        }

        set
        {
            // A disallowed state is ignored and the current state stays; for example, with CanDrag
            // false, setting Dragging does nothing.
            if (value == SelectedState.Selected && CanSelect ||
                value == SelectedState.MultiSelected && CanMultiSelect ||
                value == SelectedState.MouseOver && CanMouseOver ||
                value == SelectedState.Dragging && CanDrag ||
                value == SelectedState.Normal)
            {
                // Setting the current value again raises no notifications.
                if (state != value)
                {

                    state = value;

                    VisualAssetChanged?.Invoke(this);
                    OnPropertyChanged("State");
                }
            }
        }
    }

    /// <summary>
    /// Returns false without touching State when CanSelect is false. Otherwise it returns true,
    /// even if State did not change.
    /// </summary>
    public virtual bool TrySetSelected(bool selected)
    {
        if(!CanSelect)
        {
            return false;
        }
        State = selected ? SelectedState.Selected : SelectedState.Normal;
        return true;
    }

    /// <summary>
    /// The default refuses selection by bounds.
    /// </summary>
    public virtual bool MultiSelect(LorroZo.Core.Geo.Geometry.GeographicExtent bounds)
    {
        return false;
    }

    public virtual void Edit()
    {

    }
    

    public enum SelectedState
    {
        Normal = 0,
        MouseOver = 1,
        Selected = 2,
        MultiSelected = 3,
        Dragging = 4,
    }

    public AssetChangedHandler VisualAssetChanged
    {
        get { return visualAssetChanged; }
        set { visualAssetChanged = value; }
    }

    /// <summary>
    /// Returns a new empty list on each call.
    /// </summary>
    public virtual IEnumerable<object> ProvideMenuItems()
    {
        return new List<object>();
    }
}

using System.Collections.Generic;

/// <summary>
/// Represents the mouse behaviour of IVisual elements
/// These are behaviours that need to alter the cursor over the asset
/// </summary>
public abstract class SelectableItem : ChannelItemBase, ISelectable
{
    /// <summary>
    /// All capabilities default to false, so a new item accepts only Normal until they are enabled.
    /// </summary>
    private bool canSelect;
    private bool canMouseOver;
    private bool canDrag;
    private bool canMultiSelect;
    public enum SelectedState
    {
        Normal, MouseOver, Selected, MultiSelected, Dragging
    }

    public virtual bool CanSelect
    {
        get { return canSelect; }
        set { canSelect = value; }
    }

    public virtual bool CanMouseOver
    {
        get { return canMouseOver; }
        set { canMouseOver = value; }
    }

    public virtual bool CanDrag
    {
        get { return canDrag; }
        set { canDrag = value; }
    }

    public virtual bool CanMultiSelect
    {
        get { return canMultiSelect; }
        set { canMultiSelect = value; }
    }

    private SelectedState state;
    public SelectedState State
    {
        get { return state; }
        set
        {
            // A state whose capability flag is false is silently ignored, while Normal is always
            // accepted. Setting the current state again raises nothing. VisualAssetChanged fires
            // before the State notification.
            if ((value == SelectedState.Selected && CanSelect)
                || (value == SelectedState.MultiSelected && CanMultiSelect)
                || (value == SelectedState.MouseOver && CanMouseOver) ||
                (value == SelectedState.Dragging && CanDrag) || value == SelectedState.Normal)
            {
                if (state != value)
                {
                    state = value;
                    if (VisualAssetChanged != null)
                        VisualAssetChanged(this);
                    NotifyPropertyChanged("State");
                }
            }
        }
    }


    /// <summary>
    /// Returns false, with the state unchanged, only when CanSelect is false. Otherwise it returns
    /// true even if the state was already set. Passing false clears any state, including
    /// MultiSelected, back to Normal.
    /// </summary>
    public virtual bool TrySetSelected(bool state)
    {
        if (!CanSelect)
            return false;

        this.State = state ? SelectedState.Selected : SelectedState.Normal;
        return true;
    }

 

    /// <summary>
    /// By default an item does not take part in area selection.
    /// </summary>
    public virtual bool MultiSelect(LorroZo.Core.Geo.Geometry.GeographicExtent extent)
    {
        return false;
    }

    public virtual void Edit()
    {
    }

    /// <summary>
    /// This is a single delegate, so assigning a new handler replaces the previous one.
    /// </summary>
    private SelectionChangedHandler visualAssetChanged;
    /// <summary>
    /// Handles when an asset has changed
    /// </summary>
    public SelectionChangedHandler VisualAssetChanged
    {
        get { return visualAssetChanged; }
        set
        {
            visualAssetChanged = value;
        }
    }

    /// <summary>
    /// Provide Context Menu Items that define the right click action
    /// for the IVisual if set to interactive
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerable<object> ProvideMenuItems()
    {
        // A new empty list is returned on each call, so callers may modify it.
        return new List<object>();
    }
}

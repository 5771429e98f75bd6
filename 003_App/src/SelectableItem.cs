/*
 * Base for plotter items that can be selected, hovered, multi-selected or dragged; four capability
 * flags gate which states State accepts, and each accepted change calls the VisualAssetChanged
 * callback and then notifies property listeners.
 */
using System.Collections.Generic;
using System.Windows;
using LorroZo.Core.Geo.Geometry;

public abstract class SelectableItem : ViewModelBase2, IMenuProvider
{
    protected SelectableItem()
    {
    }

    public virtual bool CanSelect { get; set; }
    public virtual bool CanMouseOver { get; set; }
    public virtual bool CanDrag { get; set; }
    public virtual bool CanMultiSelect { get; set; }

    public enum SelectedState
    {
        Normal,
        MouseOver,
        Selected,
        MultiSelected,
        Dragging
    }

    private SelectedState state;
    public SelectedState State
    {
        get { return state; }
        set
        {
            // A state is accepted only when its capability flag is set, except Normal, which
            // always is, and only if it differs from the current one; for example, with CanSelect
            // false, assigning Selected is ignored and nothing is notified.
            if (((value == SelectedState.Selected && CanSelect) ||
                (value == SelectedState.MultiSelected && CanMultiSelect) ||
                (value == SelectedState.MouseOver && CanMouseOver) ||
                (value == SelectedState.Dragging && CanDrag) ||
                (value == SelectedState.Normal)) &&
                (state != value))
            {
                state = value;
                if (VisualAssetChanged != null) VisualAssetChanged(this);
                OnPropertyChanged("IsSelected");
            }
        }
    }

    public virtual bool SelectSegment(bool val)
    {
        // Returns false without touching State when selection is disabled, so deselecting also
        // requires CanSelect.
        if (!CanSelect) return false;
        State = val ? SelectedState.Selected : SelectedState.Normal;
        return true;
    }

    public virtual bool MultiSelect(GeographicExtent extent)
    {
        return false;
    }

    public virtual void Edit()
    {
    }

    public SelectionChangedHandler VisualAssetChanged { get; set; }

    public virtual IEnumerable<object> ProvideMenuItems()
    {
        return new List<object>();
    }
}

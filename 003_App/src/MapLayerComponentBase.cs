using System;
using System.Collections.Generic;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// The selectable map item over one component of a vector layer. Listeners hear through the
/// extent-changed handlers when the component's shape or style changes and it must be redrawn.
/// </summary>
public abstract class MapLayerComponentBase : SelectableItem
{
    private VectorMapLayerComponent component;

    private event EventHandler<EventArgs> ExtentChanged;

    protected MapLayerComponentBase(VectorMapLayerComponent component)
    {
        this.component = component;
    }

    /// <summary>
    /// Setting puts another component (such as the copy kept before an edit) under this item and
    /// redraws it.
    /// </summary>
    public VectorMapLayerComponent Component
    {
        get => component;
        set
        {
            component = value;
            OnExtentChanged();
        }
    }

    public void AddExtentChangedHandler(EventHandler<EventArgs> handler)
    {
        ExtentChanged += handler;
    }

    public void RemoveExtentChangedHandler(EventHandler<EventArgs> handler)
    {
        ExtentChanged -= handler;
    }

    protected void OnExtentChanged()
    {
        ExtentChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The items dragged along with this one set the text shown while dragging.
    /// </summary>
    public void SetDraggedItems(IEnumerable<ComponentViewModel> items)
    {
        UpdateDragText(items);
    }

    public abstract void UpdateDragText(IEnumerable<ComponentViewModel> components);
}

/*
 * Wraps the replacement of one map layer component by another as an undoable action, with both
 * handlers working on the collection given to the constructor.
 */
using System.Collections.Generic;

public sealed class ComponentHost<T> : UndoableAction where T : LorroZo.Models.ProjectLayers.VectorMapLayerComponent
{
    private readonly T _newComponent;
    private readonly T _oldComponent;

    public ComponentHost(MapLayerComponentsViewModel<T> collection, T oldComponent, T newComponent)
    {
        _newComponent = newComponent;
        _oldComponent = oldComponent;
        this.Description = "Add temporal ruler";
        this.SetExecuteHandler(() =>
        {
            // Removing before adding keeps a repeated execute from leaving two copies of the new
            // component; undo removes the new one and restores the old one.
            collection.RemoveComponent(_newComponent);
            collection.AddComponents(new List<T> { _newComponent });
        });
        this.SetUndoHandler(() =>
        {
            collection.RemoveComponent(_newComponent);
            collection.AddComponents(new List<T> { _oldComponent });
        });
    }
}

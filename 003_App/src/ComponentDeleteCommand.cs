/*
 * Builds an undoable delete for a set of layer components: executing removes them from the layer
 * view model, and undoing adds the same instances back.
 */
using System.Collections.Generic;
using System.Linq;

using LorroZo.Models.ProjectLayers;

public sealed class ComponentDeleteCommand<T> : UndoableAction where T : VectorMapLayerComponent {
	private readonly List<T> _toDelete;

	public ComponentDeleteCommand(MapLayerComponentsViewModel<T> vectorLayer, IEnumerable<T> toDelete, string description = "Delete") {
		var components = toDelete as IList<T> ?? toDelete.ToList();

		Description = description + StringTable.Lookup(303870223) +
					  (components.Count > 1 ? StringTable.Lookup(303926342) : string.Empty);
		// A private copy keeps later changes to the caller's sequence from altering what execute
		// and undo act on.
		_toDelete = components.ToList();

		SetExecuteHandler(() => vectorLayer.RemoveComponents(_toDelete));
		SetUndoHandler(() => vectorLayer.AddComponents(_toDelete));
	}
}

using System.Collections.Generic;
using System.Linq;

using LorroZo.Models.ProjectLayers;

public sealed class AddComponentsAction<T> : UndoableAction where T : VectorMapLayerComponent {
	/// <summary>
	/// toAdd is enumerated once here, so undo removes exactly the components that were added.
	/// </summary>
	public AddComponentsAction(MapLayerComponentsViewModel<T> vectorLayer, IEnumerable<T> toAdd, string description) {
		var components = toAdd.ToList();
		Description = description;

		SetExecuteHandler(() => vectorLayer.AddComponents(components));
		SetUndoHandler(() => vectorLayer.RemoveComponents(components));
	}
}

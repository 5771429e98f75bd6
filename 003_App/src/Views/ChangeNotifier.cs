using LorroZo.Models;

namespace Views
{
    /// <summary>
    /// Writes a waypoint set's name and colour, as they stand when it runs, back to the workspace
    /// database after the view has changed one of them; the model has raised the change already.
    /// </summary>
    public sealed class ChangeNotifier : UndoableAction
    {
        public ChangeNotifier(WaypointCollection collection, string propertyName)
        {
            // UpdateCollection writes name and colour together, whichever of them changed.
            SetExecuteHandler(() => new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateCollection(collection));
        }
    }
}

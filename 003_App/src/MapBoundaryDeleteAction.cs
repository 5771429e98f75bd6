/*
 * Undoable deletion of one or more map boundaries. Execute removes them from the project's
 * boundary collection, the database and the layer view model, and undo adds them back to all three
 * in the same order. Both constructors go through one shared setup method.
 */
using System.Collections.Generic;
using LorroZo.Models;
using LorroZo.ViewModels.ProjectLayers;

// Redo/undo for deleting multiple polygon tools
internal sealed class MapBoundaryDeleteAction : UndoableAction
{
    /// <summary>
    /// Snapshot of the boundaries taken at construction; both handlers work on this same list.
    /// </summary>
    private List<MapBoundary> _boundaries;

    internal MapBoundaryDeleteAction(MapBoundaryMapLayerViewModel mapLayerViewModel,
                                     Project project,
                                     MapBoundary boundary,
                                     string deleteAction = "Delete")
    {
        SetupMapBoundarysDeleteAction(mapLayerViewModel, project, new List<MapBoundary> { boundary }, deleteAction);
    }

    internal MapBoundaryDeleteAction(MapBoundaryMapLayerViewModel mapLayerViewModel, Project project,
                                     IEnumerable<MapBoundary> boundaries, string deleteAction = "Delete")
    {
        SetupMapBoundarysDeleteAction(mapLayerViewModel, project, boundaries, deleteAction);
    }


    private void SetupMapBoundarysDeleteAction(MapBoundaryMapLayerViewModel mapLayerViewModel, Project project, IEnumerable<MapBoundary> boundaries, string deleteAction = "Delete")
    {
        // Create new collection or undo list can become stale on changes
        _boundaries = new List<MapBoundary>(boundaries);

        // One boundary gives "Delete Polygon" and three give "Delete Polygons"; an empty list also
        // gives the singular form.
        Description = deleteAction + " Polygon" + (_boundaries.Count > 1 ? "s" : "");

        // Setup redo
        SetExecuteHandler(delegate
        {
            // Each run creates a fresh repository on WorkspaceManager.Instance.DB instead of
            // keeping one in the action.
            var database = new ProjectRepository(WorkspaceManager.Instance.DB);
            foreach (var polygon in _boundaries)
            {
                project.GetMapBoundaries().Remove(polygon);
            }
            database.DeleteBoundaries(project, _boundaries);
            mapLayerViewModel.RemoveComponents(_boundaries);
        });


        // Undo
        SetUndoHandler(delegate
        {
            var database = new ProjectRepository(WorkspaceManager.Instance.DB);
            foreach (var polygon in _boundaries)
            {
                project.GetMapBoundaries().Add(polygon);
            }
            database.SaveBoundaries(project, _boundaries);
            mapLayerViewModel.AddComponents(_boundaries);
        });
    }
}

using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The project's map layer manager: layers added to the project are written to the workspace
    /// database under the project, and removed ones are deleted from it.
    /// </summary>
    public sealed class ProjectMapLayerManagerViewModel : MapLayerManager
    {
        private readonly Project project;

        public ProjectMapLayerManagerViewModel(Project project, MapLayerListController mapLayerViewModelDisplayManager)
            : base(mapLayerViewModelDisplayManager, project.MapLayerManager)
        {
            this.project = project;
        }

        protected override void ObserverOnPreMapAdded(MapLayer mapLayer)
        {
            MapLayerRepository.AddLayerWithComponents(WorkspaceManager.Instance.DB, mapLayer, project.Id, mapLayer.MapLayerComponents);
        }

        protected override void OnLayerRemoving(MapLayer mapLayer)
        {
            MapLayerRepository.DeleteLayer(WorkspaceManager.Instance.DB, mapLayer);
        }
    }
}

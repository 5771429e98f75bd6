using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The project's map layer manager: layers added to the project are written to the workspace
    /// database under the project, and removed ones are deleted from it. Generated contours and
    /// isobaths go into the project's generated layers.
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
    
        /// <summary>
        /// Adds the tracks to the project and builds its contours again.
        /// </summary>
        public void CreateContours(List<GPSDepthTrack> tracks)
        {
            new TrackCommand(project, tracks).getExecute().Invoke();
            MapLayerViewModelDisplayManager.ProjectViewModel.ContourGenerator.StartContourGeneration();
        }

        /// <summary>
        /// A job output that is null leaves its layers as they are.
        /// </summary>
        public void set_depth_layer(GenerationJob job)
        {
            set_generated_layer(MapLayer.eProjectMapLayerType.MajorContour, job.major_contours, job.units);
            set_generated_layer(MapLayer.eProjectMapLayerType.MinorContour, job.minor_contours, job.units);
            set_generated_layer(MapLayer.eProjectMapLayerType.Isobath, job.generated_isobath_layer, job.units);
        }

        public void set_hardness_layer(eBottomType bottomType, List<Isobath> isobaths)
        {
            set_generated_layer(HardnessLayerType(bottomType), isobaths, eDepthUnitsSetting.None);
        }

        private static MapLayer.eProjectMapLayerType HardnessLayerType(eBottomType bottomType)
        {
            switch (bottomType)
            {
                case eBottomType.E1:
                    return MapLayer.eProjectMapLayerType.HardnessE1;
                case eBottomType.E2:
                    return MapLayer.eProjectMapLayerType.HardnessE2;
                case eBottomType.Composite:
                    return MapLayer.eProjectMapLayerType.HardnessComposite;
                default:
                    return MapLayer.eProjectMapLayerType.HardnessPSV;
            }
        }

        /// <summary>
        /// Every generated layer of the type gets the new components in place of its old ones, in
        /// the workspace database too; with none, a generated layer of the type is added holding
        /// them.
        /// </summary>
        private void set_generated_layer<T>(MapLayer.eProjectMapLayerType type, List<T> components, eDepthUnitsSetting units) where T : VectorMapLayerComponent
        {
            if (components == null)
                return;

            var layers = project.MapLayerManager.GetLayers().Where(l => l.IsGenerated && l.Type == type).OfType<ComponentList<T>>().ToList();
            foreach (ComponentList<T> layer in layers)
            {
                MapLayerRepository.DeleteComponentLinks(WorkspaceManager.Instance.DB, layer);
                layer.ClearComponents();
                layer.AddComponents(components);
                MapLayerRepository.SaveComponents(WorkspaceManager.Instance.DB, components, layer);
            }

            if (layers.Count == 0)
            {
                var layer = (ComponentList<T>)CreateLayer(type, true, MapLayer.eVectorColourScheme.RGB, units, null, null);
                layer.AddComponents(components);
                AddLayer(layer);
            }
        }
    }
}

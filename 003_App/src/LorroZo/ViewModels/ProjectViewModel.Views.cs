using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Views;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The views of a project: the composite track map, the contour map with its layers, the 3-D
    /// model, the map area, hardness contours and volume analysis, each made when first asked for.
    /// </summary>
    public sealed partial class ProjectViewModel
    {
        private ContourMapViewModel contourMapViewModel;
        private ProjectMapViewModel compositeTrackViewModel;
        private DepthModelViewModel depthModelViewModel;
        private MapAreaViewModel definedMapRangeViewModel;
        private ContourGeneratorViewModel contourGenerator;
        private HardnessContourViewModel hardnessContourViewModel;
        private VolumeAnalysisViewModel volumeAnalysisViewModel;
        private DepthPalette selectedPalette;

        public ContourMapViewModel ContourMapViewModel => contourMapViewModel ?? (contourMapViewModel = new ContourMapViewModel(this));

        public ProjectMapLayerManagerViewModel ProjectMapLayerManagerViewModel => ContourMapViewModel.ProjectMapLayerManagerViewModel;

        public ProjectMapViewModel CompositeTrackViewModel => compositeTrackViewModel ?? (compositeTrackViewModel = new ProjectMapViewModel(this));

        public DepthModelViewModel _3DModelViewModel => depthModelViewModel ?? (depthModelViewModel = new DepthModelViewModel(this));

        public MapAreaViewModel DefinedMapRangeViewModel => definedMapRangeViewModel ?? (definedMapRangeViewModel = new MapAreaViewModel(this));

        internal ContourGeneratorViewModel ContourGenerator => contourGenerator ?? (contourGenerator = new ContourGeneratorViewModel(this));

        public HardnessContourViewModel hardness_manager_view_model => hardnessContourViewModel ?? (hardnessContourViewModel = new HardnessContourViewModel(this, ContourGenerator, Model.hardness_manager));

        public VolumeAnalysisViewModel VolumeAnalysisViewModel => volumeAnalysisViewModel ?? (volumeAnalysisViewModel = new VolumeAnalysisViewModel(this));

        public DepthPalette SelectedPalette
        {
            get { return selectedPalette; }
            set { selectedPalette = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The workspace's tracks the project does not hold yet, measured against its map area, or
        /// against its tracks' extent while it has no map area.
        /// </summary>
        public List<CandidateTrack> CandidateTracks
        {
            get
            {
                var area = Model.DefinedMapRange ?? Model.Extent;
                return WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)].OfType<GPSDepthTrack>()
                    .Where(t => !Model.ContainsTrack(t))
                    .Select(t => new CandidateTrack(t, area)).ToList();
            }
        }
    }
}

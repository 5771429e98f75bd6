using LorroZo.UserControls;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The project's contour map: its layer list and layer manager, and the contour and depth
    /// display settings, which are kept on the project.
    /// </summary>
    public sealed class ContourMapViewModel : ViewModelBase3
    {
        private readonly ProjectViewModel projectViewModel;
        private readonly MapLayerListController mapLayerViewModelDisplayManager;
        private readonly ProjectMapLayerManagerViewModel projectMapLayerManagerViewModel;

        public ContourMapViewModel(ProjectViewModel projectViewModel)
        {
            this.projectViewModel = projectViewModel;
            var assetCollections = new AssetCollectionSet();
            var visualProvider = new GeoPlotterVisualProvider(assetCollections, true, 2, false, default(System.Nullable<System.Windows.Media.Color>), true, false);
            mapLayerViewModelDisplayManager = new MapLayerListController(visualProvider, assetCollections, visualProvider.SelectionManager, new UndoRedoManager(null), projectViewModel);
            projectMapLayerManagerViewModel = new ProjectMapLayerManagerViewModel(projectViewModel.Model, mapLayerViewModelDisplayManager);
            mapLayerViewModelDisplayManager.ProjectMapLayerManagerViewModel = projectMapLayerManagerViewModel;
        }

        /// <summary>
        /// The name always comes from the project; values set here are dropped.
        /// </summary>
        public override string Name
        {
            get { return projectViewModel.Model.Name; }
            set { }
        }

        public ProjectViewModel ProjectViewModel => projectViewModel;

        public MapLayerListController MapLayerViewModelDisplayManager => mapLayerViewModelDisplayManager;

        public ProjectMapLayerManagerViewModel ProjectMapLayerManagerViewModel => projectMapLayerManagerViewModel;

        /// <summary>
        /// The major contour step in display units: the project's spacing index into the depth
        /// scale's steps for the current units.
        /// </summary>
        public float ContourSpacing => Views.DepthScale.ScaleSteps[SettingsStore.DepthUnitsSetting][projectViewModel.Model.ContourSpacingIndex].Item1;

        public bool GenerateMinorContours => projectViewModel.Model.GenerateMinorContours;

        public bool LimitMinorContours => projectViewModel.Model.LimitMinorContours;

        public bool DepthDisplayRange => projectViewModel.Model.DepthDisplayRange;

        public int DepthDisplayMinimumCM => projectViewModel.Model.DepthDisplayMinimumCM;

        public int DepthDisplayMaximumCM => projectViewModel.Model.DepthDisplayMaximumCM;
    }
}

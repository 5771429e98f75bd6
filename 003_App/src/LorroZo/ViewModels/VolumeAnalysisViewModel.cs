using System.Collections.Generic;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The project's volume analysis: the depth histogram of the last volume run, measured against
    /// a sediment reference depth; -1 means none, and the histogram then uses its deepest value.
    /// Its bands are listed as rows of the band table (TrackListView): the water by depth band
    /// from the surface, and the sediment bands up to the reference depth.
    /// </summary>
    public sealed class VolumeAnalysisViewModel : ViewModelBase2
    {
        private double sedimentReferenceDepthForAnalysis = -1.0;
        private DepthHistogram gridDepths;

        public VolumeAnalysisViewModel(ProjectViewModel projectViewModel)
        {
            ProjectViewModel = projectViewModel;
        }

        public ProjectViewModel ProjectViewModel { get; }

        public double SedimentReferenceDepthForAnalysis
        {
            get { return sedimentReferenceDepthForAnalysis; }
            set { sedimentReferenceDepthForAnalysis = value; OnPropertyChanged(); }
        }

        public TrackListViewModel SurfaceBands { get; } = new TrackListViewModel();

        public TrackListViewModel SedimentBands { get; } = new TrackListViewModel();

        public double TotalVolumeInUnits => DepthUnitConverter.ConvertVolume(gridDepths?.GetTotalVolume() ?? 0);

        public double ClearanceVolumeInUnits => DepthUnitConverter.ConvertVolume(gridDepths?.GetClearanceVolume() ?? 0);

        public double CoveredAreaInUnits => DepthUnitConverter.ConvertArea(gridDepths?.GetCoveredArea() ?? 0);

        /// <summary>
        /// A run that found no grid (no map area, or no soundings in it) hands in null and empties
        /// the tables.
        /// </summary>
        public void DefineGridDepthsForAnalysis(DepthHistogram gridDepths)
        {
            this.gridDepths = gridDepths;
            Fill(SurfaceBands, gridDepths?.GetSurfaceBands());
            Fill(SedimentBands, gridDepths?.GetDeepBands());
            NotifyAllPropertiesChanged();
        }

        private static void Fill(TrackListViewModel table, List<DepthBand> bands)
        {
            table.Items.Clear();
            foreach (DepthBand band in bands ?? new List<DepthBand>())
                table.Items.Add(new MeasurementUnitsViewModel(band));
            table.NotifyHeadersChanged();
        }
    }
}

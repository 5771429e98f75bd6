namespace LorroZo.ViewModels
{
    /// <summary>
    /// The project's volume analysis: the depth histogram of the last volume run, measured against
    /// a sediment reference depth; -1 means none, and the histogram then uses its deepest value.
    /// </summary>
    public sealed class VolumeAnalysisViewModel : ViewModelBase2
    {
        private double sedimentReferenceDepthForAnalysis = -1.0;
        private DepthHistogram gridDepths;

        public VolumeAnalysisViewModel(ProjectViewModel projectViewModel)
        {
        }

        public double SedimentReferenceDepthForAnalysis
        {
            get { return sedimentReferenceDepthForAnalysis; }
            set { sedimentReferenceDepthForAnalysis = value; OnPropertyChanged(); }
        }

        public void DefineGridDepthsForAnalysis(DepthHistogram gridDepths)
        {
            this.gridDepths = gridDepths;
            NotifyAllPropertiesChanged();
        }
    }
}

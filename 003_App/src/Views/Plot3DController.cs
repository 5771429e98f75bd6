using LorroZo.ViewModels;

namespace Views
{
    /// <summary>
    /// The 3-D view's plot controller: the mouse tool chosen for the depth model's view (none at
    /// first: dragging turns the camera), announced so that the view can change its cursor.
    /// </summary>
    public sealed class Plot3DController : ViewModelBase2
    {
        private readonly DepthModelViewModel _viewModel;
        private eVisualPlotterMouseMode _visualPlotterMouseMode = eVisualPlotterMouseMode.None;

        public Plot3DController(DepthModelViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public eVisualPlotterMouseMode VisualPlotterMouseMode
        {
            get { return _visualPlotterMouseMode; }
            set { _visualPlotterMouseMode = value; OnPropertyChanged(nameof(VisualPlotterMouseMode)); }
        }
    }
}

// Stands in for the 3-D view's plotter controller (the 3-D renderer is not rebuilt): it only
// holds the mouse mode that the depth model view reports.
using LorroZo.ViewModels;

namespace Views
{
    public sealed class Plot3DController
    {
        private readonly DepthModelViewModel _viewModel;

        public Plot3DController(DepthModelViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public eVisualPlotterMouseMode VisualPlotterMouseMode { get; set; }
    }
}

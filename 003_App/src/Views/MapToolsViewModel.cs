using System.ComponentModel;
using System.Windows.Input;
using LorroZo.UserControls;
using LorroZo.ViewModels;

namespace Views
{
    /// <summary>
    /// The map tools of the ribbon: each button sets the mouse mode of the map of the active view.
    /// Drop pin, Calibrate and Draw show only while that map offers them (its Show* flags).
    /// </summary>
    public sealed class MapToolsViewModel : ViewModelBase2
    {
        public static readonly MapToolsViewModel Instance = new MapToolsViewModel();

        private ViewModelBase3 _view;
        private GeoPlotterVisualProvider _map;

        private MapToolsViewModel()
        {
            SetTool = new RelayCommand(o => _map.VisualPlotterMouseMode = (eVisualPlotterMouseMode)o, o => _map != null);
            MainViewHost.Instance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "ActiveViewModel")
                    Follow();
            };
            Follow();
        }

        /// <summary>
        /// The parameter is the tool, an eVisualPlotterMouseMode.
        /// </summary>
        public ICommand SetTool { get; }

        public bool ShowDropPin => _map != null && _map.ShowDropPin;

        public bool ShowCalibrate => _map != null && _map.ShowCalibrate;

        public bool ShowDraw => _map != null && _map.ShowDraw;

        /// <summary>
        /// A view's own map; for a project, the map of the project view shown (none for its 3-D
        /// model).
        /// </summary>
        public static GeoPlotterVisualProvider MapOf(ViewModelBase3 view)
        {
            var project = view as ProjectViewModel;
            if (project != null)
            {
                if (project.ProjectView == eProjectView.CompositeTrack)
                    return project.CompositeTrackViewModel.VisualProvider;
                if (project.ProjectView == eProjectView.ContourMap)
                    return project.ContourMapViewModel.MapLayerViewModelDisplayManager.VisualProvider;
                return null;
            }
            return (view as IVisualProviderHost)?.VisualProvider;
        }

        /// <summary>
        /// Takes the map of the active view, and follows a project's change of view and the map's
        /// flags.
        /// </summary>
        private void Follow()
        {
            if (_view != null)
                _view.PropertyChanged -= OnViewChanged;
            if (_map != null)
                _map.PropertyChanged -= OnMapChanged;
            _view = MainViewHost.Instance.ActiveViewModel;
            _map = MapOf(_view);
            if (_view != null)
                _view.PropertyChanged += OnViewChanged;
            if (_map != null)
                _map.PropertyChanged += OnMapChanged;
            NotifyAllPropertiesChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnViewChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectViewModel.ProjectView))
                Follow();
        }

        private void OnMapChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ShowDropPin) || e.PropertyName == nameof(ShowCalibrate) || e.PropertyName == nameof(ShowDraw))
                OnPropertyChanged(e.PropertyName);
        }
    }
}

using System.Collections.Generic;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.ViewModels;
using LorroZo.ViewModels.Mosaic;

namespace Views
{
    /// <summary>
    /// The application's shared view models: the master map, the start-up workspace list, the
    /// status bar, and the view model opened for each workspace asset.
    /// </summary>
    public sealed class MainViewModel
    {
        public static readonly MainViewModel Instance = new MainViewModel();

        private static readonly StatusBarViewModel statusBarViewModel = new StatusBarViewModel();

        /// <summary>
        /// The view model made for each asset, so an asset opens in the same view each time.
        /// </summary>
        private static readonly Dictionary<NamedRecord, ViewModelBase3> viewModels = new Dictionary<NamedRecord, ViewModelBase3>();

        private GeoPlotterViewModel masterViewViewModel;

        private StartupViewModel workspaceStartupDialogViewModel;

        private MainViewModel()
        {
        }

        public static StatusBarViewModel StatusBarViewModel => statusBarViewModel;

        /// <summary>
        /// Made on first use, after a workspace has registered its asset lists.
        /// </summary>
        public GeoPlotterViewModel MasterViewViewModel => masterViewViewModel ?? (masterViewViewModel = new GeoPlotterViewModel());

        public StartupViewModel WorkspaceStartupDialogViewModel => workspaceStartupDialogViewModel ?? (workspaceStartupDialogViewModel = new StartupViewModel());

        /// <summary>
        /// Returns the view model of the asset; with create set, one is made for an asset that has
        /// none yet. Null for an asset without one.
        /// </summary>
        public static ViewModelBase3 FindViewModel(NamedRecord model, bool create)
        {
            ViewModelBase3 viewModel;
            if (!viewModels.TryGetValue(model, out viewModel) && create)
            {
                viewModel = CreateViewModel(model);
                if (viewModel != null)
                {
                    viewModels[model] = viewModel;
                }
            }
            return viewModel;
        }

        /// <summary>
        /// Forgets the view model, so its asset gets a new one the next time it opens.
        /// </summary>
        public static void RemoveViewModel(ViewModelBase3 viewModel)
        {
            foreach (KeyValuePair<NamedRecord, ViewModelBase3> entry in viewModels)
            {
                if (entry.Value == viewModel)
                {
                    viewModels.Remove(entry.Key);
                    return;
                }
            }
        }

        private static ViewModelBase3 CreateViewModel(NamedRecord model)
        {
            if (model is TideStation)
            {
                return new TideStationItem((TideStation)model);
            }
            if (model is BackgroundImage)
            {
                return new BackgroundImageViewModel((BackgroundImage)model);
            }
            if (model is Project)
            {
                return new ProjectViewModel((Project)model);
            }
            if (model is GPSDepthTrack)
            {
                return new GPSDepthTrackViewModel((GPSDepthTrack)model);
            }
            if (model is SidescanMosaic)
            {
                return new SidescanMosaicViewModel((SidescanMosaic)model);
            }
            if (model is UserMap)
            {
                return new App.Commands.MapViewModel((UserMap)model);
            }
            return null;
        }

        /// <summary>
        /// Drops the asset view models and the live track, so none holds on to the records of a
        /// workspace being closed.
        /// </summary>
        public static void DeleteAllLiveData()
        {
            viewModels.Clear();
            WorkspaceManager.Instance.LiveTrack = null;
        }
    }
}

/*
 * Exposes the application's commands as static ICommand members for UI binding. Most are single
 * instances created when the type initializes, a few are built lazily on first read, and some
 * RelayCommand properties build a new instance on every read. The static constructor binds F11 to
 * the full-screen toggle. Creating a sidescan mosaic and starting a GPS track both follow one
 * path: show a modal dialog while the main window is busy, store a new entity in the workspace
 * database, read it back by key, cache it, and make its view model active.
 */
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Utils;
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace App.Commands
{
    public static class AppCommands
    {
        private static readonly ExportAction _exportCommand = new ExportAction();
        /// <summary>
        /// CopyCommand hands out this ProjectFactory instance, whose static NewProject is also used
        /// when a GPS track needs a new project.
        /// </summary>
        private static readonly ProjectFactory _copyCommand = new ProjectFactory();
        private static readonly PasteAction _pasteCommand = new PasteAction();
        private static readonly WorkspaceOpenAction _openWorkspaceCommand = new WorkspaceOpenAction();
        private static readonly ZoomAction _zoomCommand = new ZoomAction();
        private static readonly ZoomOutAction _zoomOutCommand = new ZoomOutAction();
        private static readonly FullScreenAction _fullScreenCommand = new FullScreenAction();
        private static readonly RefreshAction _refreshCommand = new RefreshAction();
        private static readonly DeleteAction _deleteCommand = new DeleteAction();
        private static readonly NewWorkspaceAction _newWorkspaceCommand = new NewWorkspaceAction();
        private static readonly RenameAction _renameCommand = new RenameAction();
        private static readonly CloseAllAction _closeAllCommand = new CloseAllAction();
        private static readonly StatusAction _statusCommand = new StatusAction();
        private static readonly PrintAction _printCommand = new PrintAction();
        private static readonly SelectAllAction _selectAllCommand = new SelectAllAction();
        /// <summary>
        /// The null initializer runs before the static constructor body, so the instance created
        /// there for the F11 binding is kept.
        /// </summary>
        private static FullScreenToggleAction _fullScreenToggle = null;
        /// <summary>
        /// These three stay null until their property is first read, then cache the RelayCommand.
        /// </summary>
        private static ICommand _launchHelpCommand;
        private static ICommand _exitCommand;
        private static ICommand _newAssetCommand;

        static AppCommands()
        {
            // Registering on FrameworkElement lets F11 fire from any focused element, and it goes
            // through GetFullScreenToggle so later callers get this same instance.
            CommandManager.RegisterClassInputBinding(typeof(FrameworkElement),
                            new InputBinding(GetFullScreenToggle(), new KeyGesture(Key.F11)));
        }
        #region Perform actions

        public static ICommand ExportCommand => _exportCommand;

        public static ICommand CopyCommand => _copyCommand;

        public static ICommand PasteCommand => _pasteCommand;

        public static ICommand OpenWorkspaceCommand => _openWorkspaceCommand;

        public static ICommand GetZoomCommand() => _zoomCommand;

        public static ICommand GetZoomOutCommand() => _zoomOutCommand;

        public static ICommand FullScreenCommand => _fullScreenCommand;

        public static ICommand GetRefreshCommand() => _refreshCommand;

        public static ICommand DeleteCommand => _deleteCommand;

        public static ICommand NewWorkspaceCommand => _newWorkspaceCommand;

        public static ICommand RenameCommand => _renameCommand;

        public static ICommand GetCloseAllCommand() => _closeAllCommand;

        /// <summary>
        /// Each read returns a new RelayCommand, enabled only while the license state reports
        /// sidescan.
        /// </summary>
        public static ICommand NewSidescanMosaicCommand => new RelayCommand(a => CreateSidescanMosaic(), o => LicenseState.Instance.HasSidescan);

        /// <summary>
        /// Returns null when the dialog is cancelled, otherwise the mosaic as read back from the
        /// repository.
        /// </summary>
        public static SidescanMosaic CreateSidescanMosaic()
        {
            SidescanMosaic newMosaic = null;

            var winVM = new RenameRequest()
            {
                Title = "New Sidescan Mosaic",
                Header = "Create new mosaic from sidescan records",
                Name = "Sidescan Mosaic"
            };
            var view = new RenameDialog() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, DataContext = winVM };
            (Application.Current.MainWindow as MainWindow).BeginBusy();
            // ShowDialog returns a nullable bool, and only true creates the mosaic; false or null
            // go straight to EndBusy.
            if (view.ShowDialog() == true)
            {
                newMosaic = new SidescanMosaic(winVM.Name, -1L, null);
                var man = new EntityRepository(WorkspaceManager.Instance.DB);
                // PutItem returns the storage key, and the mosaic is reloaded by that key so the
                // cached and displayed object is the stored form.
                var key = man.PutItem(newMosaic);
                newMosaic = man.GetItem(key) as SidescanMosaic;
                WorkspaceManager.Instance.CacheItem(newMosaic);
                global::Views.MainViewHost.Instance.ActiveViewModel = AppViewModelLocator.GetViewModelForData(newMosaic, true);

            }
            (Application.Current.MainWindow as MainWindow).EndBusy();
            return newMosaic;


        }
        #endregion

        /// <summary>
        /// Like the Get methods above, this returns the shared instance created at type
        /// initialization.
        /// </summary>
        public static ICommand GetPrintCommand() => _printCommand;

        public static ICommand SelectAllCommandProperty => _selectAllCommand;

        /// <summary>
        /// No CanExecute predicate is given, and every read builds a new command.
        /// </summary>
        public static ICommand HelpCommand => new RelayCommand(a => HelpProvider.ShowHelpTableOfContents());

        public static ICommand NewGpsTrackCommand => new RelayCommand(a => ShowGPSAquireWindow());

        public static ICommand GetFullScreenToggle() => _fullScreenToggle ?? (_fullScreenToggle = new FullScreenToggleAction());


        private static void ShowGPSAquireWindow()
        {
            // The current time, formatted by the current culture, is the default track name shown
            // in the dialog.
            var newTrackViewModel = new NewTrackOptions() { TrackName = DateTime.Now.ToString() };

            var view = new NewTrackDialog() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, DataContext = newTrackViewModel };
            (Application.Current.MainWindow as MainWindow).BeginBusy();
            if (view.ShowDialog() == true)
            {
                var cache = new GpsTrackRepository(WorkspaceManager.Instance.DB);

                // If the user clears the name, "GPS Track" is used instead. The cone angle and
                // keel offset are copied from the chosen GPS profile.
                var key = cache.PutItem(new GPSDepthTrack(new List<DepthSample>(), System.DateTime.Now, AppSettings.GetCurrentVesselProfile(), null, null, null, 0L) { Name = newTrackViewModel.TrackName.Length == 0 ? "GPS Track" : newTrackViewModel.TrackName, ConeAngle = newTrackViewModel.SelectedGPSProfile.ConeAngle, KeelOffset_cm = newTrackViewModel.SelectedGPSProfile.KeelOffset, Extent = null });

                var newTrack = cache.GetItem(key) as GPSDepthTrack;
                WorkspaceManager.Instance.CacheItem(newTrack);
                // The new track gets a LiveTrackController, which replaces any controller the
                // workspace held before.
                WorkspaceManager.Instance.LiveTrack = new LiveTrackController(newTrack);

                if (newTrackViewModel.AddTrackToProject)
                {
                    // The project is either the one picked in the dialog, which may be null, or a
                    // freshly created one. A null project skips adding the track.
                    Project project = null;
                    if (newTrackViewModel.ExistingProject)
                    {
                        project = newTrackViewModel.SelectedProject;
                    }
                    else
                    {
                        project = ProjectFactory.NewProject("GPS Track Project",true);
                    }

                    if (project != null)
                    {
                        var command = new ProjectTrackActions.AddTrackToProjectCommand(project, newTrack);
                        command.Execute(null);
                        global::Views.MainViewHost.Instance.ActiveViewModel = AppViewModelLocator.GetViewModelForData(project, true);
                        // SizeToLiveTrack is set only for a newly created project with the sizing
                        // option checked, and only after its view model is active.
                        if (newTrackViewModel.NewProject && newTrackViewModel.SizeProjectToTrack) project.SizeToLiveTrack = true;
                    }
                }


                var nv = AppViewModelLocator.GetViewModelForData(newTrack, true) as GPSDepthTrackViewModel;
                nv.VisualProvider.ShowBoatPosition = true;
                nv.VisualProvider.KeepBoatInView = true;
                nv.VisualProvider.ShowDataPanel = true;

                // This replaces the project view model set above, so the track view, with boat
                // tracking and data panel on, ends up active.
                global::Views.MainViewHost.Instance.ActiveViewModel = nv;
            }


            (Application.Current.MainWindow as MainWindow).EndBusy();


        }

        public static ICommand LaunchHelpCommand => _launchHelpCommand ?? (_launchHelpCommand = new RelayCommand(a => LaunchHelpScript()));

        private static void LaunchHelpScript()
        {
            // The file name from the "Script" setting is joined to the base directory by plain
            // concatenation. If that file is missing, the "Script_Elev" setting is tried.
            var scriptFile = AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["Script"];

            if (!File.Exists(scriptFile))
            {
                scriptFile = AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["Script_Elev"];
            }


            // If neither file exists, the command does nothing.
            if (File.Exists(scriptFile))
            {
                var pr = new Process
                {
                    StartInfo = { FileName = scriptFile, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory }
                };

                pr.Start();
                // WaitForExit blocks the calling thread until the script process ends.
                pr.WaitForExit();
            }



        }

        public static ICommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(a => ExitApplication()));

        private static void ExitApplication()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Switches the main window to its second backstage item.
        /// </summary>
        public static ICommand NewAssetCommand => _newAssetCommand ?? (_newAssetCommand = new RelayCommand(a => (Application.Current.MainWindow as MainWindow).SelectBackstageItemTwo()));
    }
}

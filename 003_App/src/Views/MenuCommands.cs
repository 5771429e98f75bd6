/*
 * Holds the application's shared menu and ribbon commands as static members, and carries out the
 * workflows for creating a sidescan mosaic, starting a live GPS depth track, launching the
 * keyboard shortcut tool and shutting down. Most commands are single instances, either created
 * along with the type or cached on first request; NewMosaicCommand, HelpCommand and
 * NewTrackCommand instead build a new RelayCommand on every read. The mosaic and track workflows
 * follow one pattern: they show a modal dialog owned by the main window between BeginBusy and
 * EndBusy. Only when the user confirms do they insert a new asset into the workspace database,
 * reload it by the returned id, register it with WorkspaceManager and make its view model active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;

using LorroZo.Models;
using LorroZo.Utils;
using LorroZo.ViewModels;


namespace Views
{
    /// <summary>
    /// Defines a set of global commands that can be used throughout the application
    /// </summary>
    public static partial class MenuCommands
    {
        // Workspace and Project Commands
        private static readonly ImportCommand importCommand = new ImportCommand();
        /// <summary>
        /// Each command here is created once, when the type is initialized, so every binding that
        /// reads the matching property or Get method shares that instance and its state.
        /// </summary>
        private static readonly OpenProjectCommand openProjectCommand = new OpenProjectCommand();
        private static readonly OpenBackgroundImageCommand openBackgroundImageCommand = new OpenBackgroundImageCommand();
        private static readonly ShowDialogCommand2 openWorkspaceCommand = new ShowDialogCommand2();
        private static readonly AlwaysEnabledCommand alwaysEnabledCommand = new AlwaysEnabledCommand();
        private static readonly RunMaintenanceCommand maintenanceCommand = new RunMaintenanceCommand();
        private static readonly ShowSettingsCommand settingsCommand = new ShowSettingsCommand();
        private static readonly AddTideStationCommand addTideStationCommand = new AddTideStationCommand();
        private static readonly ShowMasterViewCommand masterViewCommand = new ShowMasterViewCommand();
        private static readonly CreateFolderCommand newWorkspaceCommand = new CreateFolderCommand();
        private static readonly WaypointCollectionCommand waypointCollectionCommand = new WaypointCollectionCommand();
        private static readonly CreateUserMapCommand createUserMapCommand = new CreateUserMapCommand();
        private static readonly NewSidescanMosaicCommand newSidescanMosaicCommand = new NewSidescanMosaicCommand();
        private static readonly ItemActionCommand itemActionCommand = new ItemActionCommand();
        /// <summary>
        /// This is a second ShowDialogCommand2 instance, separate from openWorkspaceCommand,
        /// although both have the same type.
        /// </summary>
        private static readonly ShowDialogCommand2 dialogCommand = new ShowDialogCommand2();

        /// <summary>
        /// Created on first use by GetPopOutCommand; the static constructor is the first caller.
        /// </summary>
        private static ICommand _popOutCommand = null;
        /// <summary>
        /// Together with the next two fields, this is filled the first time its property is read,
        /// and later reads return the same instance.
        /// </summary>
        private static ICommand _keyboardShortCutsCommand;
        private static ICommand _closeAppCommand;
        private static ICommand _newAssetCommand;

        /// <summary>
        /// Registers F11 for every FrameworkElement once, when the class is first touched, so the
        /// pop-out gesture works in any window without per-control bindings. Escape, in the full
        /// screen window only so that dialogs keep it for Cancel, passes true: it only leaves.
        /// </summary>
        static MenuCommands()
        {
            // Both bindings get the same PopOutCommand, because GetPopOutCommand stores the first
            // instance in _popOutCommand and returns it on the second call.
            CommandManager.RegisterClassInputBinding(typeof(FrameworkElement),
                new InputBinding(GetPopOutCommand(),
                    new KeyGesture(Key.F11)));
            CommandManager.RegisterClassInputBinding(typeof(MaximizedWindow),
                new InputBinding(GetPopOutCommand(), new KeyGesture(Key.Escape)) { CommandParameter = true });
        }

        public static ICommand ImportCommand => importCommand;

        /// <summary>
        /// Command to open a project
        /// </summary>
        public static ICommand OpenProjectCommand => openProjectCommand;

        public static ICommand OpenBackgroundImageCommand => openBackgroundImageCommand;

        /// <summary>
        ///  Command to open a given workspace.
        /// </summary>
        public static ICommand OpenWorkspaceCommand => openWorkspaceCommand;

        /// <summary>
        /// Returns the shared instance created with the type, so every call gives the same object.
        /// </summary>
        public static ICommand GetAlwaysEnabledCommand()
        {
            return alwaysEnabledCommand;
        }

        public static ICommand GetMaintenanceCommand()
        {
            return maintenanceCommand;
        }

        public static ICommand SettingsCommand => settingsCommand;

        public static ICommand GetAddTideStationCommand()
        {
            return addTideStationCommand;
        }

        public static ICommand MasterViewCommand => masterViewCommand;

        /// <summary>
        /// Command to create a new workspace
        /// </summary>
        public static ICommand NewWorkspaceCommand => newWorkspaceCommand;

        public static ICommand WaypointCollectionCommand => waypointCollectionCommand;

        public static ICommand GetCreateUserMapCommand()
        {
            return createUserMapCommand;
        }

        /// <summary>
        /// Command to create a new sidescan mosaic, available when sidescan is enabled
        /// </summary>
        public static ICommand NewMosaicCommand => new RelayCommand(a => NewMosaic(), a => LicenseStatus.Instance.SideScanEnabled);

        /// <summary>
        /// Asks for a name and creates a new sidescan mosaic
        /// </summary>
        public static LorroZo.Models.Mosaic.SidescanMosaic NewMosaic()
        {
            LorroZo.Models.Mosaic.SidescanMosaic mos = null;
            // The dialog is bound to this item, so when the user confirms, params1.Name holds
            // their entry; "Sidescan Mosaic " is only the prefilled default.
            LabeledItem params1 = new LabeledItem();
            params1.Title = "Enter a name for the new Sidescan Mosaic";
            params1.Header = "Sidescan Mosaic";
            params1.Name = "Sidescan Mosaic ";

            var editDialog = new NameInputDialog();
            editDialog.Owner = Application.Current.MainWindow;
            editDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            editDialog.DataContext = params1;

            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            // ShowDialog returns true only for a confirmed dialog; false and null both skip
            // creation, and mos stays null.
            bool? result = editDialog.ShowDialog();
            if (result == true)
            {

                // The mosaic is built with -1L and null, then stored; the id returned by Insert is
                // used to load it back, and that stored object is what gets added to the
                // workspace.
                mos = new LorroZo.Models.Mosaic.SidescanMosaic(params1.Name, -1L, null);
                var repo = new SegmentRepository(WorkspaceManager.Instance.DB);
                var id = repo.Insert(mos);
                mos = repo.Load(id) as LorroZo.Models.Mosaic.SidescanMosaic;
                WorkspaceManager.Instance.AddAsset(mos);
                // FindViewModel with true is given the new asset, and the view model it returns
                // becomes the active view in the main host.
                MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(mos, true);
            }
            (Application.Current.MainWindow as MainWindow2).EndBusy();

            // Returns the loaded mosaic, or null when the user cancelled.
            return mos;
        }

        public static ICommand GetItemActionCommand()
        {
            return itemActionCommand;
        }

        public static ICommand DialogCommand => dialogCommand;

        // The commands handed out by the Get...Command() methods, as properties for the ribbon's
        // x:Static.
        public static ICommand MaintenanceCommand => GetMaintenanceCommand();

        public static ICommand AddTideStationCommand => GetAddTideStationCommand();

        public static ICommand CreateUserMapCommand => GetCreateUserMapCommand();

        public static ICommand AlwaysEnabledCommand => GetAlwaysEnabledCommand();

        /// <summary>
        /// Command to show the help table of contents
        /// </summary>
        public static ICommand HelpCommand => new RelayCommand(a => HelpProvider.ShowHelpTableOfContents());

        /// <summary>
        /// Command to record a new GPS depth track
        /// </summary>
        public static ICommand NewTrackCommand => new RelayCommand(a => NewTrack());

        public static ICommand GetPopOutCommand()
        {
            return _popOutCommand ?? (_popOutCommand = new PopOutCommand());
        }

        static void NewTrack()
        {
            TrackImportViewModel trackParams = new TrackImportViewModel();
            // The default name is the current local time rendered by ToString, which the user can
            // edit in the dialog.
            trackParams.TrackName = DateTime.Now.ToString();

            var trackDialog = new NewTrackDialog();
            trackDialog.Owner = Application.Current.MainWindow;
            trackDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            trackDialog.DataContext = trackParams;

            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            bool? result = trackDialog.ShowDialog();
            if (result == true)
            {
                var repo = new LorroZo.Models.Serialization.GPSDepthTrackSerializer(WorkspaceManager.Instance.DB);
                // The new track starts with an empty sample list and a zero long value; when the
                // user clears the name, a string from StringTable is used instead, and cone angle
                // and keel offset come from the selected GPS profile.
                var id = repo.Insert(new GPSDepthTrack(new List<DepthSample>(), DateTime.Now, SettingsStore.GetTimeZone(), null, null, null, 0L)
                {
                    Name = trackParams.TrackName.Length == 0 ? StringTable.Lookup(303941637) : trackParams.TrackName,
                    ConeAngle = trackParams.SelectedGPSProfile.ConeAngle,
                    KeelOffset_cm = trackParams.SelectedGPSProfile.KeelOffset,
                    Extent = null
                });
                var track = repo.Load(id) as GPSDepthTrack;
                WorkspaceManager.Instance.AddAsset(track);
                // The reloaded track becomes the workspace's live track, wrapped in a
                // TrackPointBatcher.
                WorkspaceManager.Instance.LiveTrack = new TrackPointBatcher(track);

                // The track is attached to a project only when the dialog asks for it: either the
                // project picked in the dialog, or one obtained through
                // OpenProjectCommand.OpenProject.
                if (trackParams.AddTrackToProject)
                {
                    Project project = null;
                    if (trackParams.ExistingProject)
                    {
                        project = trackParams.SelectedProject;
                    }
                    else
                    {
                        project = global::OpenProjectCommand.OpenProject(StringTable.Lookup(303941652), true);
                    }

                    // OpenProject can return null, and in that case the project steps are skipped
                    // and the track is still shown.
                    if (project != null)
                    {
                        new TrackContextMenuGenerator.ProjectTracksCommand(project, track).Execute(null);
                        MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(project, true);
                        // SizeToLiveTrack is set only for a new project whose dialog option asked
                        // for sizing to the track; an existing project keeps its setting.
                        if (trackParams.NewProject && trackParams.SizeProjectToTrack)
                        {
                            project.SizeToLiveTrack = true;
                        }
                    }
                }

                // This view model is set active after the project's view, so the track view is the
                // one left showing even when a project was opened at 270.
                var trackViewModel = MainViewModel.FindViewModel(track, true) as GPSDepthTrackViewModel;
                trackViewModel.VisualProvider.ShowBoatPosition = true;
                trackViewModel.VisualProvider.KeepBoatInView = true;
                trackViewModel.VisualProvider.ShowDataPanel = true;
                MainViewHost.Instance.ActiveViewModel = trackViewModel;
            }
            (Application.Current.MainWindow as MainWindow2).EndBusy();
        }

        /// <summary>
        /// Built on first read and cached in _keyboardShortCutsCommand.
        /// </summary>
        public static ICommand KeyboardShortCutsCommand
        {
            get
            {
                var command = _keyboardShortCutsCommand;
                if (command == null)
                {
                    command = new RelayCommand(param => RunKeyboardShortcuts());
                    _keyboardShortCutsCommand = command;
                }
                return command;
            }
        }

        static void RunKeyboardShortcuts()
        {
            // Looks in the application base directory for KeyboardShortCutsSetup.exe and falls
            // back to TestApp.exe; if neither file exists, the command does nothing.
            var keyboardExeUrl = System.AppDomain.CurrentDomain.BaseDirectory + "KeyboardShortCutsSetup.exe";
            if (!File.Exists(keyboardExeUrl))
            {
                keyboardExeUrl = System.AppDomain.CurrentDomain.BaseDirectory + "TestApp.exe";
            }

            if (File.Exists(keyboardExeUrl))
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = keyboardExeUrl,
                        WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory
                    }
                };
                process.Start();
                // WaitForExit blocks the caller until the launched process ends.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Command to shut down the application
        /// </summary>
        public static ICommand CloseAppCommand => _closeAppCommand ?? (_closeAppCommand = new RelayCommand(a =>
        {
            QuitApp();
            return;
        }));

        // Shuts down the app
        static void QuitApp()
        {
            // Shuts down the current WPF application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Built on first read and cached; running it asks the main window, cast to MainWindow2, to
        /// show its backstage save view.
        /// </summary>
        public static ICommand NewAssetCommand
        {
            get
            {
                var command = _newAssetCommand;
                if (command == null)
                {
                    command = new RelayCommand(param => (Application.Current.MainWindow as MainWindow2).ShowBackstageSave());
                    _newAssetCommand = command;
                }
                return command;
            }
        }
    }
}

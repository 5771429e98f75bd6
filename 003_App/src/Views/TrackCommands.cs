/*
 * Application-wide commands held in one static class. Most of them are single instances created
 * when the type initializes and handed out by a property or a method. HelpCommand and
 * NewTrackCommand instead wrap a shared delegate in a new RelayCommand on each read, and
 * EscapeCommand is created on first read. The static constructor binds F11 and Escape for every
 * FrameworkElement to EscapeCommand. NewTrackCommand leads to ShowNewTrackDialog, which builds a
 * track from the dialog's answers, registers it with the workspace, optionally attaches it to a
 * project, and opens its view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Views {
    public static class TrackCommands {
        /// <summary>
        /// The bindings are registered only once something first touches TrackCommands. F11 sends a
        /// null parameter and Escape sends true, so the escape target can tell them apart.
        /// escapeCommand has no initializer, so the lazy getter creates it here.
        /// </summary>
        static TrackCommands() {
            CommandManager.RegisterClassInputBinding(typeof(System.Windows.FrameworkElement), new InputBinding(EscapeCommand, new KeyGesture(Key.F11)));
            CommandManager.RegisterClassInputBinding(typeof(System.Windows.FrameworkElement), new InputBinding(EscapeCommand, new KeyGesture(Key.Escape)) { CommandParameter = true });
        }

        /// <summary>
        /// Each instance is shared by every control bound to it.
        /// </summary>
        private static readonly CreateTrackCommandSource createTrackCommand = new CreateTrackCommandSource();
        public static ICommand CreateTrackCommand { get { return createTrackCommand; } }
        private static readonly SaveTrackCommandSource saveTrackCommand = new SaveTrackCommandSource();
        public static ICommand GetSaveTrackCommand() { return saveTrackCommand; }
        private static readonly ExportTrackCommandSource exportTrackCommand = new ExportTrackCommandSource();
        public static ICommand ExportTrackCommand { get { return exportTrackCommand; } }
        private static readonly OpenWorkspaceCommandSource openWorkspaceCommand = new OpenWorkspaceCommandSource();
        public static ICommand OpenWorkspaceCommand { get { return openWorkspaceCommand; } }
        private static readonly RenameTrackCommandSource renameTrackCommand = new RenameTrackCommandSource();
        public static ICommand RenameTrackCommand() { return renameTrackCommand; }
        private static readonly DeleteTrackCommandSource deleteTrackCommand = new DeleteTrackCommandSource();
        public static ICommand DeleteTrackCommand() { return deleteTrackCommand; }
        private static readonly MoveUpCommandSource moveUpCommand = new MoveUpCommandSource();
        public static ICommand MoveUpCommand() { return moveUpCommand; }
        private static readonly MoveDownCommandSource moveDownCommand = new MoveDownCommandSource();
        public static ICommand MoveDownCommand() { return moveDownCommand; }
        private static readonly ZoomToTrackCommandSource zoomToTrackCommand = new ZoomToTrackCommandSource();
        public static ICommand ZoomToTrackCommand { get { return zoomToTrackCommand; } }
        private static readonly ToggleVisibilityCommandSource toggleVisibilityCommand = new ToggleVisibilityCommandSource();
        public static ICommand ToggleVisibilityCommand() { return toggleVisibilityCommand; }
        private static readonly CloseWorkspaceCommandSource closeWorkspaceCommand = new CloseWorkspaceCommandSource();
        public static ICommand CloseWorkspaceCommand { get { return closeWorkspaceCommand; } }
        private static readonly NewWorkspaceCommandSource newWorkspaceCommand = new NewWorkspaceCommandSource();
        public static ICommand NewWorkspaceCommand { get { return newWorkspaceCommand; } }
        private static readonly ShowPropertiesCommandSource showPropertiesCommand = new ShowPropertiesCommandSource();
        public static ICommand ShowPropertiesCommand() { return showPropertiesCommand; }
        private static readonly ReloadCommandSource reloadCommand = new ReloadCommandSource();
        public static ICommand ReloadCommand() { return reloadCommand; }
        private static readonly CopyTrackCommandSource copyTrackCommand = new CopyTrackCommandSource();
        public static ICommand CopyTrackCommand() { return copyTrackCommand; }
        private static readonly PasteTrackCommandSource pasteTrackCommand = new PasteTrackCommandSource();
        public static ICommand PasteTrackCommand() { return pasteTrackCommand; }
        private static readonly SelectAllCommandSource selectAllCommand = new SelectAllCommandSource();
        public static ICommand SelectAllCommand() { return selectAllCommand; }
        private static readonly RefreshCommandSource refreshCommand = new RefreshCommandSource();
        public static ICommand RefreshCommand { get { return refreshCommand; } }
        private static Action<object> helpAction = new Action<object>(ShowHelp);
        /// <summary>
        /// Each read returns a new RelayCommand around the same delegate, so two reads are
        /// different objects.
        /// </summary>
        public static ICommand HelpCommand { get { return new RelayCommand(helpAction); } }
        private static Action<object> newTrackAction = new Action<object>(NewTrack);
        public static ICommand NewTrackCommand { get { return new RelayCommand(newTrackAction); } }
        private static EscapeCommandTarget escapeCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public static ICommand EscapeCommand { get { if (escapeCommand == null) escapeCommand = new EscapeCommandTarget(); return escapeCommand; } }

        /// <summary>
        /// The default track name is the current local time formatted for the current culture. The
        /// main window must be a MainWindow2, since the casts for BeginBusy and EndBusy depend on
        /// it.
        /// </summary>
        private static void ShowNewTrackDialog() {
            NewTrackRequest request = new NewTrackRequest();
            request.TrackName = DateTime.Now.ToString();

            NewTrackDialog dialog = new NewTrackDialog();
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dialog.DataContext = request;

            (System.Windows.Application.Current.MainWindow as MainWindow2).BeginBusy();
            // ShowDialog returns a bool?, and only true continues. False or null skip straight to
            // EndBusy.
            if (dialog.ShowDialog() == true) {
                LorroZo.Models.Serialization.GPSDepthTrackSerializer serializer = new LorroZo.Models.Serialization.GPSDepthTrackSerializer(WorkspaceManager.Instance.DB);
                // The new track starts with an empty sample list and the current time, and takes
                // the arguments shown, including three nulls and two zeros.
                LorroZo.Models.GPSDepthTrack newTrack = new LorroZo.Models.GPSDepthTrack(new List<DepthSample>(), DateTimeOffset.Now, SettingsStore.imu(), null, null, null, 0L, 0L);
                // An empty name falls back to a resource string. The next lines read
                // SelectedGPSProfile, so the dialog must leave a profile selected.
                newTrack.Name = request.TrackName.Length == 0 ? ResourceStrings.Lookup(-904173415) : request.TrackName;
                newTrack.ConeAngle = request.SelectedGPSProfile.ConeAngle;
                newTrack.KeelOffset_cm = request.SelectedGPSProfile.KeelOffset;
                newTrack.Extent = null;

                // newTrack is handed to the serializer, which returns a long id. That id is passed
                // to a second serializer call, and the object it returns, not newTrack, is the one
                // registered with the workspace and made the live track.
                long trackId = serializer.__na8c7c9453dbd1041ca9ac762(newTrack);
                LorroZo.Models.GPSDepthTrack track = serializer.__n3a123a31c08efe7e93601b77(trackId) as LorroZo.Models.GPSDepthTrack;
                WorkspaceManager.Instance.gel(track);
                WorkspaceManager.Instance.LiveTrack = new LiveTrackSelection(track);

                // An existing project is taken from the request; otherwise one comes from
                // SaveTrackCommandSource.ezp. If the result is null, the project steps are skipped
                // and the track view still opens.
                if (request.AddTrackToProject) {
                    LorroZo.Models.Project project = null;
                    if (request.ExistingProject) {
                        project = request.SelectedProject;
                    }
                    else {
                        project = SaveTrackCommandSource.ezp(ResourceStrings.Lookup(-904173336), true);
                    }
                    if (project != null) {
                        new ProjectActions.AddTrackToProjectCommand(project, track).Execute(null);
                        // The project view is made active here, but the track view activated at
                        // the end replaces it.
                        MainViewHost.Instance.ActiveViewModel = TrackViewService.ljo(project, true);
                        // SizeToLiveTrack is set only for a newly created project whose request
                        // asks for it.
                        if (request.NewProject && request.SizeProjectToTrack) {
                            project.SizeToLiveTrack = true;
                        }
                    }
                }

                // The cast assumes the view service returns a LorroZo.ViewModels.GPSDepthTrackViewModel for a depth
                // track; any other type fails on the next line.
                LorroZo.ViewModels.GPSDepthTrackViewModel trackView = TrackViewService.ljo(track, true) as LorroZo.ViewModels.GPSDepthTrackViewModel;
                // Turns on the boat marker, keeps the boat in view and shows the data panel before
                // the view becomes active.
                trackView.VisualProvider.ShowBoatPosition = true;
                trackView.VisualProvider.KeepBoatInView = true;
                trackView.VisualProvider.ShowDataPanel = true;
                MainViewHost.Instance.ActiveViewModel = trackView;
            }
            (System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private static void ShowHelp(object parameter) {
            LorroZo.Utils.HelpProvider.ShowHelpTableOfContents();
        }

        /// <summary>
        /// Adapts the parameterless dialog method to the Action&lt;object&gt; that RelayCommand
        /// needs, and ignores the parameter.
        /// </summary>
        private static void NewTrack(object parameter) {
            ShowNewTrackDialog();
        }
    }

}

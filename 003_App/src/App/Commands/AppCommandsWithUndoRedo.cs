/*
 * Exposes the application's commands as static members. Most are single shared handler objects
 * created with the class and returned as ICommand. The static constructor binds full-screen
 * toggling to F11 and Escape for every FrameworkElement. The help and new-track commands are built
 * on demand as RelayCommand wrappers around cached delegates to private methods. The new-track
 * path marks the main window busy, shows a settings dialog, stores a fresh track in the database
 * and reloads it, makes it the live track, optionally attaches it to an existing or new project,
 * and finally shows the track's view.
 */
namespace App.Commands {
    public static class AppCommands {
        /// <summary>
        /// Static field initializers run before this body, so the handler fields already exist
        /// here. ToggleFullScreenCommand is created on its first read through its lazy getter.
        /// </summary>
        static AppCommands() {
            System.Windows.Input.CommandManager.RegisterClassInputBinding(typeof(System.Windows.FrameworkElement), new System.Windows.Input.InputBinding(ToggleFullScreenCommand, new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F11)));
            // Escape uses the same command as F11 but passes true as the parameter, so the handler
            // can tell the two keys apart. F11 passes no parameter.
            System.Windows.Input.CommandManager.RegisterClassInputBinding(typeof(System.Windows.FrameworkElement), new System.Windows.Input.InputBinding(ToggleFullScreenCommand, new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Escape)) { CommandParameter = true });
        }

        /// <summary>
        /// Every caller of SaveProjectCommand receives this same instance, so any state the handler
        /// keeps is shared by all bindings.
        /// </summary>
        private static readonly SaveProjectHandler saveProjectHandler = new SaveProjectHandler();
        public static System.Windows.Input.ICommand SaveProjectCommand { get { return saveProjectHandler; } }

        private static readonly ProjectFactory projectFactory = new ProjectFactory();

        /// <summary>
        /// The factory object itself serves as the command. The same class also supplies the static
        /// Create used when a new track starts a new project.
        /// </summary>
        public static System.Windows.Input.ICommand CreateProjectCommand() { return projectFactory; }

        private static readonly CloseWorkspaceHandler closeWorkspaceHandler = new CloseWorkspaceHandler();
        public static System.Windows.Input.ICommand CloseWorkspaceCommand { get { return closeWorkspaceHandler; } }

        private static readonly OpenWorkspaceHandler openWorkspaceHandler = new OpenWorkspaceHandler();
        public static System.Windows.Input.ICommand OpenWorkspaceCommand { get { return openWorkspaceHandler; } }

        private static readonly UndoHandler undoHandler = new UndoHandler();

        public static System.Windows.Input.ICommand UndoCommand() { return undoHandler; }

        private static readonly RedoHandler redoHandler = new RedoHandler();

        public static System.Windows.Input.ICommand RedoCommand() { return redoHandler; }

        private static readonly DeleteHandler deleteHandler = new DeleteHandler();

        public static System.Windows.Input.ICommand DeleteCommand() { return deleteHandler; }

        private static readonly RenameHandler renameHandler = new RenameHandler();

        public static System.Windows.Input.ICommand RenameCommand() { return renameHandler; }

        private static readonly ImportHandler importHandler = new ImportHandler();
        public static System.Windows.Input.ICommand ImportCommand { get { return importHandler; } }

        private static readonly ExportHandler exportHandler = new ExportHandler();

        public static System.Windows.Input.ICommand ExportCommand() { return exportHandler; }

        private static readonly CopyHandler copyHandler = new CopyHandler();
        public static System.Windows.Input.ICommand CopyCommand { get { return copyHandler; } }

        // Create the NewWorkspaceCommand
        private static readonly NewWorkspaceHandler newWorkspaceHandler = new NewWorkspaceHandler();
        public static System.Windows.Input.ICommand NewWorkspaceCommand { get { return newWorkspaceHandler; } }

        private static readonly PasteHandler pasteHandler = new PasteHandler();
        public static System.Windows.Input.ICommand PasteCommand() { return pasteHandler; }

        /// <summary>
        /// cutHandler is declared further down. That works because the method only reads the field
        /// after the class's static fields have been initialized, and the same holds for the zoom
        /// and settings commands below.
        /// </summary>
        public static System.Windows.Input.ICommand CutCommand() { return cutHandler; }

        private static readonly CutHandler cutHandler = new CutHandler();

        public static System.Windows.Input.ICommand ZoomInCommand() { return zoomInHandler; }

        private static readonly ZoomInHandler zoomInHandler = new ZoomInHandler();

        public static System.Windows.Input.ICommand ZoomOutCommand() { return zoomOutHandler; }

        private static readonly ZoomOutHandler zoomOutHandler = new ZoomOutHandler();

        public static System.Windows.Input.ICommand ShowSettingsCommand() { return showSettingsHandler; }

        private static readonly ShowSettingsHandler showSettingsHandler = new ShowSettingsHandler();
        public static System.Windows.Input.ICommand AboutCommand { get { return aboutHandler; } }

        private static readonly AboutHandler aboutHandler = new AboutHandler();

        /// <summary>
        /// Each read returns a new RelayCommand, but all of them wrap the one delegate cached in
        /// showHelpAction.
        /// </summary>
        public static System.Windows.Input.ICommand ShowHelpCommand {
            get {
                if (showHelpAction == null) {
                    showHelpAction = new System.Action<object>(ShowHelp);
                }
                return new RelayCommand(showHelpAction);
            }
        }
        private static System.Action<object> showHelpAction;

        public static System.Windows.Input.ICommand NewTrackCommand {
            get {
                if (newTrackAction == null) {
                    newTrackAction = new System.Action<object>(NewTrack);
                }
                return new RelayCommand(newTrackAction);
            }
        }
        private static System.Action<object> newTrackAction;

        /// Toggles full screen (F11 or ESC)
        private static ToggleFullScreenHandler toggleFullScreenHandler;
        /// <summary>
        /// Unlike the other handlers, this one is created on first access rather than with the
        /// other fields. The static constructor's key bindings perform that first access.
        /// </summary>
        public static System.Windows.Input.ICommand ToggleFullScreenCommand {
            get {
                if (toggleFullScreenHandler == null) {
                    toggleFullScreenHandler = new ToggleFullScreenHandler();
                }
                return toggleFullScreenHandler;
            }
        }

        private static void CreateNewTrack() {
            NewTrackViewModel settings = new NewTrackViewModel();
            // The default name is the current date and time in the current culture's format, and
            // the user can edit it in the dialog.
            settings.TrackName = System.DateTime.Now.ToString();
            TrackSettingsWindow dialog = new TrackSettingsWindow();
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dialog.DataContext = settings;
            var busyWindow = System.Windows.Application.Current.MainWindow as MainWindow2;
            // The busy state starts before the modal dialog opens and ends at the bottom of the
            // method.
            busyWindow.BeginBusy();
            System.Nullable<bool> result = dialog.ShowDialog();
            // The track is created only when the dialog returned true. A false or null result
            // skips straight to EndBusy.
            if (result.GetValueOrDefault() && result.HasValue) {
                // Create LiveTrack
                var serializer = new LorroZo.Models.Serialization.GPSDepthTrackSerializer(WorkspaceManager.Instance.DB);
                // The track starts with an empty depth-sample list, the current time and the
                // default app settings. The remaining nulls and zeros are passed as they stand.
                LorroZo.Models.GPSDepthTrack newTrack = new LorroZo.Models.GPSDepthTrack(new System.Collections.Generic.List<DepthSample>(), System.DateTime.Now, AppSettings.GetDefaults(), null, null, null, 0L, 0L);
                // An empty name falls back to a resource string, so a blank entry never produces
                // an unnamed track.
                newTrack.Name = settings.TrackName.Length == 0 ? ResourceStrings.GetString(1109202491) : settings.TrackName;
                newTrack.ConeAngle = settings.SelectedGPSProfile.ConeAngle;
                newTrack.KeelOffset_cm = settings.SelectedGPSProfile.KeelOffset;
                newTrack.Extent = null;
                // Save new track
                long id = serializer.Insert(newTrack);
                // Get item from track database
                LorroZo.Models.GPSDepthTrack track = serializer.Load(id)
                 as LorroZo.Models.GPSDepthTrack;
                // Set the live track
                WorkspaceManager.Instance.AddTrack(track);
                // The live track wraps the instance loaded back from the database by its new id,
                // not the object that was passed to Insert.
                WorkspaceManager.Instance.LiveTrack = new LiveTrackViewModel(track);
                // Save track to current project
                if (settings.AddTrackToProject) {
                    LorroZo.Models.Project project = null;
                    // Check existing or new project
                    if (settings.ExistingProject) {
                        project = settings.SelectedProject;
                    }
                    else {
                        project = ProjectFactory.Create(ResourceStrings.GetString(1109202474), true);
                    }
                    // This null check also covers an existing-project choice made with no project
                    // selected. In that case the track is not attached to any project.
                    if (project != null) {
                        new TrackCommands.AddTrackToProjectCommand(project,
                            track).Execute(null);
                        // This makes the project's view active. It is later replaced by the
                        // track's view, so the track is what the user ends up seeing.
                        global::Views.MainViewHost.Instance.ActiveViewModel = ApplicationShell.GetViewModel(project, true);
                        // Sizing the project to the live track applies only when the dialog marked
                        // the project as new and asked for it. An existing project keeps its size.
                        if (settings.NewProject && settings.SizeProjectToTrack) {
                            project.SizeToLiveTrack = true;
                        }
                    }
                }
                TrackViewModel viewModel =
                ApplicationShell.GetViewModel(track, true)
                 as TrackViewModel;
                // These three flags turn the track view into a live display: the boat marker is
                // shown, the view follows the boat, and the data panel is visible.
                viewModel.VisualProvider.ShowBoatPosition = true;
                viewModel.VisualProvider.KeepBoatInView = true;
                viewModel.VisualProvider.ShowDataPanel = true;
                // Set the active workspace
                global::Views.MainViewHost.Instance.ActiveViewModel = viewModel;
            }
            var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow2;
            // Ends the busy state begun before the dialog, on both the confirmed and the cancelled
            // path.
            mainWindow.EndBusy();
        }

        private static void ShowHelp(object parameter) {
            LorroZo.Utils.HelpProvider.ShowHelpTableOfContents();
        }

        private static void NewTrack(object parameter) {
            CreateNewTrack();
        }
    }
}

/*
 * Holds the display name and full path of one workspace and opens it through the owning
 * StartupViewModel. The open command reads WorkspaceFullPath when it runs, so the path must be set
 * before the command executes.
 */
#nullable enable annotations


namespace Views
{
    public sealed class WorkspaceViewModel : ViewModelBase2
    {
        StartupViewModel _workspace;
        string workspaceName;
        string _workspaceFullPathToolTip;
        string _workspaceFullPath;

        public WorkspaceViewModel(StartupViewModel workspace)
        {
            _workspace = workspace;
        }

        public string WorkspaceName
        {
            get => workspaceName;
            set
            {
                workspaceName = value;
                OnPropertyChanged("WorkspaceName");
            }
        }

        public string WorkspaceFullPathToolTip
        {
            get => _workspaceFullPathToolTip;
            // Unlike the other properties, this setter raises no change notification, so bound
            // views see only the value present when they read it.
            set => _workspaceFullPathToolTip = value;
        }

        public string WorkspaceFullPath
        {
            get => _workspaceFullPath;
            set
            {
                _workspaceFullPath = value;
                OnPropertyChanged("WorkspaceFullPath");
            }
        }

        /// <summary>
        /// Built on each read from WorkspaceName with the folder suffix, for example "Harbor" gives
        /// "Workspace is: Harbor.LorroZoFolder".
        /// </summary>
        public string OpenWorkspaceButtonTooltip => "Workspace is: " + WorkspaceName + ".LorroZoFolder";

        /// <summary>
        /// A new RelayCommand is created on every read, and each one calls OpenWorkspaceExec.
        /// </summary>
        public RelayCommand OpenWorkspaceCommand => new RelayCommand(OpenWorkspaceExec);

        void OpenWorkspaceExec(object o) => _workspace.OpenWorkspaceFile(WorkspaceFullPath);
    }


}

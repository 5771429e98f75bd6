/*
 * Holds a workspace's name and full path for binding. Its open command asks the portal view model
 * to browse to that path. Each setter raises a notification for a derived tooltip property, not
 * for the property it sets.
 */
namespace AssetViews
{
    public sealed class WorkspaceViewModel : ViewModelProp
    {
        private readonly PortalMainViewModel _portalManagerViewModel;
        private string _workspaceName;
        private string _workspaceFullPathToolTip;
        private string _workspaceFullPath;

        public WorkspaceViewModel(PortalMainViewModel portalManagerViewModel)
        {
            _portalManagerViewModel = portalManagerViewModel;
        }

        public string WorkspaceName
        {
            get => _workspaceName;
            set
            {
                _workspaceName = value;
                // Notifies only OpenWorkspaceButtonTooltip, because that tooltip is built from
                // WorkspaceName; WorkspaceName itself raises no change notification.
                NotifyPropertyChanged(nameof(OpenWorkspaceButtonTooltip));
            }
        }

        public string WorkspaceFullPathToolTip
        {
            get => _workspaceFullPathToolTip;
            // Setting this raises no notification; bindings learn of changes only when
            // WorkspaceFullPath is set.
            set => _workspaceFullPathToolTip = value;
        }

        public string WorkspaceFullPath
        {
            get => _workspaceFullPath;
            set
            {
                _workspaceFullPath = value;
                NotifyPropertyChanged(nameof(WorkspaceFullPathToolTip));
            }
        }

        /// <summary>
        /// For example, a name of "Lake" gives the tooltip "Open Lake.pdb".
        /// </summary>
        public string OpenWorkspaceButtonTooltip => @"Open " + WorkspaceName + ".pdb";

        /// <summary>
        /// A new RelayCommand is created on every read of this property.
        /// </summary>
        public RelayCommand OpenWorkspaceCommand => new RelayCommand(OpenWorkspace);

        private void OpenWorkspace(object commandArgs)
        {
            // Uses whatever WorkspaceFullPath holds when the command runs, including null if it
            // was never set.
            _portalManagerViewModel.BrowseToDirectory(WorkspaceFullPath);
        }
    }
}

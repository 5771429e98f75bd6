/*
 * Drives the startup dialog that opens or creates a workspace. The constructor fills the recent
 * workspaces from AppState and mirrors them into two recent-file menus, one for files and one for
 * their folders. Every open path ends in OpenWorkspaceFile, which sets DialogResult to true on
 * success. Creating a new workspace closes the dialog only after a folder is created.
 */
using System;
using System.Linq;
using System.Windows.Input;
using LorroZo;
using Views;

public sealed class StartupViewModel : ViewModelBase2
{
	private readonly RecentFilesMenu _workspace_files;
	private readonly RecentFilesMenu _workspace_folder;

	private System.Collections.ObjectModel.ObservableCollection<WorkspaceViewModel> _recent_workspaces;
	private bool? _dialog_result;
	private RelayCommand _new_ws_command;
	private RelayCommand _open_file_command;

	public StartupViewModel()
	{
		// A chosen recent file is opened directly. A chosen recent folder instead opens the file
		// dialog in that folder through OpenFileHandler.
		_workspace_files = new RecentFilesMenu(StringTable.Lookup(303849538), new RecentFileList(), OpenWorkspaceFile);
		_workspace_folder = new RecentFilesMenu(StringTable.Lookup(303849578), new RecentFileList(), OpenFileHandler);
		LoadRecentWorkspaces();
	}

	public RecentFilesMenu RecentWorkspaceFiles
	{
		get
		{
			return _workspace_files;
		}
	}
	public RecentFilesMenu RecentWorkspaceFolders
	{
		get
		{
			return _workspace_folder;
		}
	}
	/// <summary>
	/// The property is set-only, so selecting a recent workspace opens it at once. Clearing the
	/// selection to null does nothing.
	/// </summary>
	public WorkspaceViewModel SelectedItem
	{
		set
		{
			if (value != null)
			{
				OpenWorkspaceFile(value.WorkspaceFullPath);
			}
		}
	}
	public void LoadRecentWorkspaces()
	{
		// Reading RecentWorkspaces here creates the backing collection if needed, so the direct
		// use of _recent_workspaces below is never null.
		RecentWorkspaces.Clear();

		foreach (string ws in AppState.RecentWorkspaces(true))
		{
			RecentWorkspaces.Add(new WorkspaceViewModel(this)
			{
				WorkspaceName = System.IO.Path.GetFileNameWithoutExtension(ws),
				WorkspaceFullPath = ws,
				WorkspaceFullPathToolTip = ws
			});
		}

		// The fallback entry is added only when the history is empty and the file exists under the
		// user's Documents folder.
		if (RecentWorkspaces.Count == 0)
		{
			//See if there is an old default workspace
			var f = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + StringTable.Lookup(303849589);
			if (System.IO.File.Exists(f))
			{
				_recent_workspaces.Add(new WorkspaceViewModel(this)
				{ 
					WorkspaceName = StringTable.Lookup(303849672),
					WorkspaceFullPath = f,
					WorkspaceFullPathToolTip = f 
				});
			}
		}


		// Both menus are rebuilt from the list above. A folder shared by several workspaces is
		// passed to AddRecentFile once for each of them.
		RecentWorkspaceFiles.RecentFileDetails.Clear();
		RecentWorkspaceFolders.RecentFileDetails.Clear();
		// Add files and folders to recent files
		foreach (WorkspaceViewModel i in RecentWorkspaces)
		{
			RecentWorkspaceFiles.AddRecentFile(i.WorkspaceFullPath, eFileType.Workspace);
			RecentWorkspaceFolders.AddRecentFile(System.IO.Path.GetDirectoryName(i.WorkspaceFullPath), eFileType.Folder);
		}
	}
	public System.Collections.ObjectModel.ObservableCollection<WorkspaceViewModel> RecentWorkspaces
	{
		get
		{
			return _recent_workspaces ?? (_recent_workspaces = new System.Collections.ObjectModel.ObservableCollection<WorkspaceViewModel>());
		}
		set
		{
			_recent_workspaces = value;
		}
	}

	public bool? DialogResult
	{
		get
		{
			return _dialog_result;
		}

		set
		{
			_dialog_result = value;
			OnPropertyChanged("DialogResult");
		}
	}

	public ICommand NewWorkspaceCommand
	{
		get
		{
			return _new_ws_command ?? (_new_ws_command = new RelayCommand(param => NewWorkspace(param)));
		}
	}

	void Close()
	{
		// If no folder is created, the dialog stays open and DialogResult is left unchanged.
		if (CreateFolderCommand.CreateFolder())
		{
			DialogResult = true;
		}
	}

	public ICommand OpenWorkspaceCommand
	{
		get
		{
			// A null folder leaves the file dialog's initial directory at its default.
			return _open_file_command ?? (_open_file_command = new RelayCommand(o => OpenFileHandler(null)));
		}
	}

	/// <summary>
	/// The main window is shown as busy only around the open call. A path that fails to open is
	/// dropped from the workspace history.
	/// </summary>
	public void OpenWorkspaceFile(string path)
	{
		(System.Windows.Application.Current.MainWindow as MainWindow2).BeginBusy();
		bool status = WorkspaceManager.OpenExistingWorkspace(path);
		(System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();

		if (status)
		{
			DialogResult = true;
		}
		else
		{
			AppState.RemoveWorkspaceFromHistory(path);
		}
	}

	private void OpenFileHandler(string parameter)
	{
		Microsoft.Win32.OpenFileDialog file = new Microsoft.Win32.OpenFileDialog();

		if (parameter != null) file.InitialDirectory = parameter;
		file.Filter = StringTable.Lookup(303849683);
		file.FilterIndex = 1;
		file.Multiselect = false;

		if (file.ShowDialog() == true)
		{
			OpenWorkspaceFile(file.FileName);
		}
	}
	private void NewWorkspace(object param)
	{
		Close();
	}


}

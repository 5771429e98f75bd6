using System;
using System.Windows.Input;

/// <summary>
/// Creates a new workspace: asks where to save its file, then makes it the open workspace.
/// </summary>
public sealed class CreateFolderCommand : ICommand
{
    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        CreateFolder();
    }

    /// <summary>
    /// True when a new workspace was made; false when the user cancels or it cannot be made.
    /// </summary>
    public static bool CreateFolder()
    {
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "LorroZo workspace (*.rmws)|*.rmws",
            DefaultExt = ".rmws",
            OverwritePrompt = false
        };
        return dialog.ShowDialog() == true && WorkspaceManager.NewWorkspace(dialog.FileName);
    }
}

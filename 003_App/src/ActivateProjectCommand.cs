/*
 * Runs as a command that can always execute: it looks up the view model for the record it was
 * built with and, when one is found, makes it the host's active view model.
 */
using System;
using System.Windows.Input;
using Views;

public sealed class ActivateProjectCommand : ICommand
{
    private NamedRecord _projAsset;
    public ActivateProjectCommand(NamedRecord asset)
    {
        _projAsset = asset;
    }
    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;
    public void Execute(object parameter)
    {
        var project = MainViewModel.FindViewModel(_projAsset, true);
        if (project != null)
            MainViewHost.Instance.ActiveViewModel = project;
    }
}

/*
 * Always executable; running it makes the master view model the host's active view, ignoring the
 * parameter.
 */
using System;
using System.Windows.Input;

public sealed class ShowMasterViewCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) { return true; }

    public void Execute(object parameter)
    {
        Views.MainViewHost.Instance.ActiveViewModel = Views.MainViewModel.Instance.MasterViewViewModel;
    }
}

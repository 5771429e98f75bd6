/*
 * A command that can always execute; it ignores its parameter and runs the main view host's
 * maintenance routine.
 */
using System;
using System.Windows.Input;

internal sealed class RunMaintenanceCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        Views.MainViewHost.Instance.RunMaintenance();
    }
}

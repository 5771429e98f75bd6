/*
 * Command that can always run. It opens the startup dialog modally, centred on the main window,
 * with a new StartupViewModel as its data context, and marks the main window busy while the dialog
 * is open.
 */
using System;
using System.Windows;
using System.Windows.Input;

public sealed class ShowDialogCommand2 : ICommand
{
    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        var view = new Views.StartupDialog();

        var vm = new StartupViewModel();
        view.DataContext = vm;

        view.Owner = Application.Current.MainWindow;
        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        
        ((Application.Current.MainWindow) as Views.MainWindow2).BeginBusy();
        // ShowDialog blocks until the dialog closes, so EndBusy runs only after that.
        view.ShowDialog();
        ((Application.Current.MainWindow) as Views.MainWindow2).EndBusy();
    }
}

/*
 * Opens the settings window as a modal dialog centred on the main window, gives it a fresh
 * AppSettingsViewModel, and marks the main window busy while it is open.
 */
using System;
using System.Windows;
using Views;

internal sealed class ShowSettingsCommand : System.Windows.Input.ICommand
{
	public ShowSettingsCommand()
	{
	}

	public bool CanExecute(object parameter)
	{
		return true;
	}

	public event EventHandler CanExecuteChanged;

	public void Execute(object parameter)
	{
		SettingsWindow settingsWindow = new SettingsWindow
		{
			Owner = System.Windows.Application.Current.MainWindow,
			WindowStartupLocation = WindowStartupLocation.CenterOwner,
			DataContext = new AppSettingsViewModel()
		};
		(System.Windows.Application.Current.MainWindow as MainWindow2).BeginBusy();
		// ShowDialog blocks until the window closes, so EndBusy runs only after the settings are
		// dismissed.
		settingsWindow.ShowDialog();
		(System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();
	}
}

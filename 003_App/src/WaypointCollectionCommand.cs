/*
 * Command that can always execute and prompts for a new waypoint collection. The dialog collects a
 * name and a colour. On confirmation, the collection is inserted into the workspace database with
 * the time zone from SettingsStore. It is then reloaded by its new id, and the loaded object is
 * added to the workspace. The main window is marked busy while the dialog is open.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Input;
using LorroZo.Models;
using Views;

#endregion

internal sealed class WaypointCollectionCommand : ICommand
{
	public bool CanExecute(object parameter)
	{
		return true;
	}

	public event EventHandler CanExecuteChanged;

	public void Execute(object parameter)
	{
		PromptNewWaypointCollection();
	}

	public static WaypointCollection CreateWaypointCollection(string name, int colourId)
	{
		WaypointCollection collection = new WaypointCollection(0L)
		{
			Name = name,
			ColourID = colourId,
			TimeZone = SettingsStore.GetTimeZone()
		};
		WaypointCollectionRepository repository = new WaypointCollectionRepository(WorkspaceManager.Instance.DB);
		long id = repository.Insert(collection);
		// The caller gets the reloaded object, not the one inserted, so it holds what the
		// repository stored, including the id.
		collection = repository.Load(id) as WaypointCollection;
		WorkspaceManager.Instance.AddAsset(collection);
		return collection;
	}

	public static WaypointCollection PromptNewWaypointCollection()
	{
		WaypointCollectionDialog dialog = new WaypointCollectionDialog();
		WaypointCollectionViewModel viewModel = new WaypointCollectionViewModel();
		dialog.DataContext = viewModel;
		dialog.Owner = Application.Current.MainWindow;
		dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		WaypointCollection collection = null;
		(Application.Current.MainWindow as MainWindow2).BeginBusy();
		// ShowDialog returns a nullable bool, so only an explicit true creates a collection.
		// Cancelling or closing returns null.
		if (dialog.ShowDialog() == true)
		{
			collection = CreateWaypointCollection(viewModel.Name, viewModel.ColourID);
		}
		(Application.Current.MainWindow as MainWindow2).EndBusy();
		return collection;
	}
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using LorroZo.Models;
using Views;
internal sealed class CreateUserMapCommand : ICommand {
	public CreateUserMapCommand ()
	{
	}
	public bool CanExecute ( object parameter)
	{
		return true;
	}
	public event EventHandler CanExecuteChanged;
	public void Execute ( object parameter)
	{
		CreateUserMap ();
	}
	public static UserMap CreateUserMap ()
	{
		bool expected = true;
		UserMap userMap = null;
		LabeledItem item = new LabeledItem ();
		item.Title = StringTable.Lookup (303941386);
		item.Header = StringTable.Lookup (303941401);
		item.Name = StringTable.Lookup (303941415);
		NameInputDialog dialog = new NameInputDialog ();
		dialog.Owner = Application.Current.MainWindow;
		dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		dialog.DataContext = item;
		(Application.Current.MainWindow as MainWindow2).BeginBusy ();
		bool? dialogResult = dialog.ShowDialog ();
		bool confirmed = dialogResult.GetValueOrDefault ();
		// The user map is created only when the dialog returns true. EndBusy is reached on both
		// paths, but not if an exception is thrown.
		if (confirmed == expected & dialogResult.HasValue) {
			userMap = new UserMap (item.Name, (IEnumerable<object>)null);
			MapRepository repository = new MapRepository (WorkspaceManager.Instance.DB);
			long id = repository.Insert (userMap);
			userMap = (repository.Load (id) as UserMap);
			WorkspaceManager.Instance.AddAsset (userMap);
			MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel (userMap, true);
		}
		(Application.Current.MainWindow as MainWindow2).EndBusy ();
		return userMap;
	}
}

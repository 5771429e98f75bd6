/*
 * Shows a modal name dialog centred on the main window and, when the user confirms, builds a tide
 * station from the entered name and the stored time zone. The station is saved through a
 * repository, added to the workspace assets and made the active view model. The main window is
 * marked busy before the dialog opens and released after it closes, whether or not the user
 * confirmed.
 */
using System;
using System.Windows;
using System.Windows.Input;

internal sealed class AddTideStationCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        bool result = true;
        LorroZo.Models.TideStation station = null;
        var vm = new LabeledItem();
        vm.Title = "Add New Tide Station";
        vm.Header = "Station details";
        vm.Name = "Tide station";
        var v = new Views.NameInputDialog();
        v.Owner = Application.Current.MainWindow;
        v.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        v.DataContext = vm;

        (Application.Current.MainWindow as Views.MainWindow2).BeginBusy();
        var value = v.ShowDialog();

        // ShowDialog returns a nullable bool, and only an explicit true counts as confirmation, so
        // cancelling or closing the dialog creates nothing.
        if (value == result)
        {
            // Id -1 marks an unsaved station; Insert gives it its stored id.
            station = new LorroZo.Models.TideStation(-1)
            {
                Name = vm.Name,
                TimeZone = SettingsStore.GetTimeZone(),
            };

            var dao = new TideStationRepository(WorkspaceManager.Instance.DB);

            dao.Insert(station);

            WorkspaceManager.Instance.AddAsset(station);

            Views.MainViewHost.Instance.ActiveViewModel = Views.MainViewModel.FindViewModel(station, true);
        }
        (Application.Current.MainWindow as Views.MainWindow2).EndBusy();
    }
}

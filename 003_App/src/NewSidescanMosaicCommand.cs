/*
 * Asks for a name in a modal dialog and, on confirmation, stores a new sidescan mosaic in the
 * workspace database, registers it and makes its view active; the command is available only when
 * the sidescan licence flag is on.
 */
using LorroZo.Models.Mosaic;
using System;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Creates a new, named sidescan mosaic
/// </summary>
internal sealed class NewSidescanMosaicCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) { return Views.LicenseStatus.Instance.SideScanEnabled; }

    public void Execute(object parameter)
    {
        CreateSidescanMosaic();
    }

    public static SidescanMosaic CreateSidescanMosaic()
    {
        var ret_val = true;
        SidescanMosaic mosaic = null;

        var pi = new LabeledItem();
        pi.Title = "Create Sidescan Mosaic";
        pi.Header = "Select the name of your sidescan mosaic:";
        // pi.Name is both the dialog's initial text and the name read back for the mosaic after
        // the dialog closes.
        pi.Name = "e.g. My Mosaic";

        //Create the naming dialog
        var wav = new Views.NameInputDialog();
        wav.Owner = Application.Current.MainWindow;
        wav.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        wav.DataContext = pi;
        (Application.Current.MainWindow as Views.MainWindow2).BeginBusy();
        var fdelResult = wav.ShowDialog();

        // ShowDialog returns a nullable bool, so both false and null skip creation and the method
        // returns null.
        if (fdelResult == ret_val)
        {
            mosaic = new SidescanMosaic(pi.Name, -1, null);
            var ip = new SegmentRepository(WorkspaceManager.Instance.DB);
            long ia = ip.Insert(mosaic);
            // Reloaded by the id that Insert returns, so the asset registered and returned is the
            // stored copy.
            mosaic = ip.Load(ia) as SidescanMosaic;
            WorkspaceManager.Instance.AddAsset(mosaic);
            //Open the mosaic for manipulation
            Views.MainViewHost.Instance.ActiveViewModel = Views.MainViewModel.FindViewModel(mosaic, true);
        }

        (Application.Current.MainWindow as Views.MainWindow2).EndBusy();
        return mosaic;
    }
}

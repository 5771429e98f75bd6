using System.Windows;
using LorroZo.Models;
using Views;

/// <summary>
/// The properties dialogs of the workspace's assets.
/// </summary>
public static class ShowSettingsHandler
{
    /// <summary>
    /// A user map's properties are its name: a changed name is stored as a rename. The dialog
    /// belongs to the owner, or to the main window when none is given.
    /// </summary>
    public static void ShowMapProperties(UserMap map, Window owner)
    {
        var item = new LabeledItem { Title = "Map properties", Header = "Name", Name = map.Name };
        var dialog = new NameInputDialog
        {
            Owner = owner ?? Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            DataContext = item
        };
        if (dialog.ShowDialog() == true && item.Name != map.Name)
            new RenameMapCommand(map, item.Name).getExecute().Invoke();
    }
}

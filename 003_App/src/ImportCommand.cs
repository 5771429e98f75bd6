using Microsoft.Win32;
using LorroZo.Models;
using System;
using System.IO;
using System.Windows.Input;

/// <summary>
/// Imports the chosen data files into the workspace: each file is read by the reader its
/// extension selects, and every track or waypoint collection read is stored and added as an
/// asset. Files of an unknown extension are skipped.
/// </summary>
internal sealed class ImportCommand : ICommand
{
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        var dialog = new OpenFileDialog
        {
            Multiselect = true,
            RestoreDirectory = true
        };
        if (dialog.ShowDialog() != true)
            return;

        foreach (string file in dialog.FileNames)
        {
            ISounderProfileReader reader = ImporterFactory.CreateImporter(Path.GetExtension(file), null, null);
            if (reader == null)
                continue;

            foreach (TrackFileItem item in reader.ReadProfiles(file, Path.GetFileNameWithoutExtension(file), AppState.DefaultProfile()))
            {
                RepositoryBase repository = RepositoryFactory.GetEarlyBoundType(item.Model.GetType(), WorkspaceManager.Instance.DB);
                long id = repository.Insert(item.Model);
                WorkspaceManager.Instance.AddAsset(repository.Load(id));
            }
        }
    }
}

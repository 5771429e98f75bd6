using Microsoft.Win32;
using LorroZo.FileHandling;
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

/// <summary>
/// Imports the chosen data files into the workspace: each file is read by the reader its
/// extension selects, with the stored CSV and NMEA import settings and the default equipment
/// profile, and every track or waypoint collection read is stored and added as an asset, less
/// what the workspace or an earlier file already holds. Files of an unknown extension are skipped.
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

        ImportFiles(dialog.FileNames);
    }

    public static void ImportFiles(IEnumerable<string> files)
    {
        GPSSounderProfile profile = AppState.DefaultProfile() ?? new GPSSounderProfile();
        csv_import_options csv = AppState.GetCsvImportOptions() ?? new csv_import_options();
        var read = new List<TrackFileItem>();
        foreach (string file in files)
        {
            ISounderProfileReader reader = ImporterFactory.CreateImporter(Path.GetExtension(file), csv, new NmeaImportViewModel());
            if (reader != null)
                read.AddRange(reader.ReadProfiles(file, Path.GetFileNameWithoutExtension(file), profile));
        }
        Store(read, profile);
    }

    public static void Store(List<TrackFileItem> read, GPSSounderProfile profile)
    {
        for (int i = 0; i < read.Count; i++)
        {
            TrackFileItem item = read[i];
            // Compared with the items read before it and with the workspace: an exact duplicate
            // is left out, and of a waypoint collection only the waypoints the workspace lacks are
            // stored.
            item.MarkDuplicates(read.Take(i), new LayerFlags());
            if (item.DuplicateStatus == DuplicateState.Exact)
                continue;
            NamedRecord model = item.Model;
            if (item is DuplicateWaypointsItem waypoints)
            {
                waypoints.UpdateSymbolsForProfile(profile);
                foreach (Waypoint duplicate in ((WaypointCollection)model).Waypoints.Except(waypoints.unique_waypoints).ToList())
                    ((WaypointCollection)model).DeleteWaypoint(duplicate);
            }
            // A single waypoint is stored in a collection of its own.
            if (model is Waypoint waypoint)
            {
                model = new WaypointCollection(0L) { Name = item.Name, OriginalFilename = item.FullFilename };
                ((WaypointCollection)model).AddWaypoint(waypoint);
            }
            if (model is WaypointCollection collection && collection.TimeZone == null)
                collection.TimeZone = SettingsStore.GetTimeZone();

            RepositoryBase repository = RepositoryFactory.GetEarlyBoundType(model.GetType(), WorkspaceManager.Instance.DB);
            long id = repository.Insert(model);
            WorkspaceManager.Instance.AddAsset(repository.Load(id));
        }
    }
}

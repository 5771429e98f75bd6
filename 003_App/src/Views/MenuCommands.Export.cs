using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.UserControls;

namespace Views
{
    /// <summary>
    /// The export entries of the map's menu: each writes the waypoints or tracks selected in the
    /// active map view to a file the user names.
    /// </summary>
    public static partial class MenuCommands
    {
        /// <summary>
        /// Hypack waypoint file, written by the same waypoint writer as the Hypack file export.
        /// </summary>
        public static ICommand ExportHypackWaypoints => new RelayCommand(a => SaveSelection("HYPACK_WPTFILE.HWP",
            path => HumminbirdFormat.WriteWaypoints(path, SelectedWaypoints(), false, false)), a => MapIsActive());

        /// <summary>
        /// No SmalTrak writer exists in the program, so the waypoints go out as a named CSV list.
        /// </summary>
        public static ICommand ExportSmallTrakWaypoints => new RelayCommand(a => SaveSelection("Waypoints.csv",
            path => CsvExporter.ExportWaypoints(SelectedWaypoints(), new CSVExportOptions { ExportName = true }, path)), a => MapIsActive());

        /// <summary>
        /// The settings export of the settings dialog.
        /// </summary>
        public static ICommand ExportSettings => new RelayCommand(a => new AppSettingsViewModel().ExportSettings.Execute(null));

        public static ICommand ExportTrackWaypoints => new RelayCommand(a => SaveSelection("Waypoints.csv",
            path => CsvExporter.ExportWaypoints(SelectedWaypoints(), new CSVExportOptions { ExportName = true, ExportTime = true }, path)), a => MapIsActive());

        public static ICommand ExportTrackPoints => new RelayCommand(a => SaveSelection("Tracks.csv",
            path => CsvExporter.ExportDepthTracks(SelectedTracks(), new CSVExportOptions(), path)), a => MapIsActive());

        /// <summary>
        /// The selection is read from the master map, so the exports are offered only while it is
        /// the active view (the ribbon's buttons stand beside every view).
        /// </summary>
        static bool MapIsActive()
        {
            return MainViewHost.Instance.ActiveViewModel is GeoPlotterViewModel;
        }

        static void SaveSelection(string fileName, Action<string> write)
        {
            var dialog = new SaveFileDialog { FileName = fileName, RestoreDirectory = true };
            if (dialog.ShowDialog() == true)
                write(dialog.FileName);
        }

        static List<Waypoint> SelectedWaypoints()
        {
            var map = (GeoPlotterViewModel)MainViewHost.Instance.ActiveViewModel;
            return map.WaypointViewModelManager.MultiSelectedWaypoints.Select(a => a.Waypoint.Model).ToList();
        }

        static List<GPSDepthTrack> SelectedTracks()
        {
            var map = (GeoPlotterViewModel)MainViewHost.Instance.ActiveViewModel;
            return map.VisualProvider.SelectionManager.GetSelectedAssets().OfType<VisualAssetTrackAsset>().Select(a => a.Track).ToList();
        }
    }
}

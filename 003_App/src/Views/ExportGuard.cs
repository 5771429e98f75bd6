using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;
using Microsoft.Win32;

namespace Views
{
    /// <summary>
    /// The licence gates the export dialogs check before they write a file. The chart atlas
    /// export also needs the external chart compiler at the path the settings hold.
    /// </summary>
    internal static class ExportGuard
    {
        public static bool CanExport()
        {
            return LicenseManager.GetIsActivated();
        }

        public static bool IsAT5Available()
        {
            return CanExport() && File.Exists(AppState.GetIMCLocation());
        }

        /// <summary>
        /// Writes the tree's chosen tracks, or the waypoints of its chosen collections, to a CSV
        /// file the user names, as the map's export entries do; other assets have no file export.
        /// </summary>
        public static void SaveAssets(List<NamedRecord> assets, Type assetType)
        {
            if (assetType != typeof(GPSDepthTrack) && assetType != typeof(WaypointCollection))
                return;
            var dialog = new SaveFileDialog { FileName = assetType == typeof(GPSDepthTrack) ? "Tracks.csv" : "Waypoints.csv", RestoreDirectory = true };
            if (dialog.ShowDialog() != true)
                return;
            if (assetType == typeof(GPSDepthTrack))
                CsvExporter.ExportDepthTracks(assets.Cast<GPSDepthTrack>(), new CSVExportOptions(), dialog.FileName);
            else
                CsvExporter.ExportWaypoints(assets.Cast<WaypointCollection>().SelectMany(c => c.Waypoints), new CSVExportOptions { ExportName = true }, dialog.FileName);
        }
    }
}

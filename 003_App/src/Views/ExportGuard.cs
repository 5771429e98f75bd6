using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using LorroZo.Models;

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
        /// Opens the export dialog for the tree's chosen tracks, or for the waypoints of its chosen
        /// collections, where the format is picked and the file written; other assets have no file
        /// export. The dialogs write only while CanExport allows.
        /// </summary>
        public static void SaveAssets(List<NamedRecord> assets, Type assetType)
        {
            ViewModelBase export;
            if (assetType == typeof(GPSDepthTrack))
                export = new ExportDialogViewModel("Export Tracks", assets.Cast<GPSDepthTrack>().ToList());
            else if (assetType == typeof(WaypointCollection))
                export = new ExportWaypoints(assets.FirstOrDefault()?.Name ?? "Waypoints", assets.Cast<WaypointCollection>().ToList());
            else
                return;
            new LayerEditDialog { DataContext = export, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }
    }
}

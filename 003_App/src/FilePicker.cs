/*
 * Shows an optional confirmation dialog, then an open-file dialog, and stores the chosen path in
 * AppState only when the file passes a name check and a minimum version check. Every cancel or
 * failed check returns false and leaves AppState unchanged; an outdated file also gets a message
 * dialog first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Views;

public sealed class FilePicker
{
    // Lets the user pick the companion program file; returns true when a suitable file was registered.
    public static bool PickFile(bool showWarning, string currentPath)
    {
        bool? result;

        if (showWarning)
        {
            result = new MessageDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                DataContext = new MessageDialogViewModel
                {
                    Title = StringTable.Lookup(303862069),
                    Header = StringTable.Lookup(303862234),
                    Message = StringTable.Lookup(303862271),
                    CloseButtonText = StringTable.Lookup(303862069),
                    ShowCancelButton = true
                }
            }.ShowDialog();

            // Only an explicit false stops here; true or null goes on to the file dialog.
            if (result == false)
            {
                return false;
            }
        }

        OpenFileDialog dialog = new OpenFileDialog();
        if (!string.IsNullOrEmpty(currentPath))
        {
            // Browsing starts in the folder of currentPath when one is given.
            dialog.InitialDirectory = Path.GetDirectoryName(currentPath);
        }
        dialog.Filter = StringTable.Lookup(303869814);
        dialog.FilterIndex = 1;
        dialog.RestoreDirectory = true;
        dialog.Multiselect = false;
        dialog.CheckFileExists = true;

        result = dialog.ShowDialog();
        if (result != true)
        {
            return false;
        }

        // The name must equal the looked-up name, ignoring case under the current culture.
        if (!string.Equals(Path.GetFileName(dialog.FileName), StringTable.Lookup(303869898), StringComparison.CurrentCultureIgnoreCase) || !File.Exists(dialog.FileName))
        {
            return false;
        }

        // The file's version numbers are compared part by part with the minimum version.
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(dialog.FileName);
        if (new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart) < new Version(StringTable.Lookup(303869910)))
        {
            new MessageDialog
            {
                DataContext = new MessageDialogViewModel
                {
                    Title = StringTable.Lookup(303869920),
                    Header = StringTable.Lookup(303869920),
                    Message = StringTable.Lookup(303869827),
                    CloseButtonText = StringTable.Lookup(303954214)
                },
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            }.ShowDialog();
            return false;
        }

        // Reached only after every check passes.
        AppState.SetIMCLocation(dialog.FileName);
        return true;
    }
}

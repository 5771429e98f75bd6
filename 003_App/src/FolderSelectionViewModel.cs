/*
 * Holds a name and an existing folder path, and lets the user pick the folder through a
 * Vista-style folder dialog. Browse wraps OnBrowse, which opens the dialog and writes the chosen
 * path into Location. Name rejects any value that contains characters invalid in file names.
 * CanApplyChanges allows applying only when both values are set and the folder exists on disk.
 */
using System;
using System.IO;
using System.Linq;
using Ookii.Dialogs.Wpf;

internal sealed class FolderSelectionViewModel : ViewModelBase
{

    string _location;
    string _name = string.Empty;

    public FolderSelectionViewModel()
    {
    }

    public RelayCommand Browse
    {
        get
        {
            return new RelayCommand(OnBrowse);
        }
    }

    private void BrowseCommand()
    {
        VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog
                                          {
                                              ShowNewFolderButton = true
                                          };

        // ShowDialog returns a nullable bool, and only a true result replaces Location; cancelling
        // keeps the previous path.
        if (dialog.ShowDialog().Value)
        {
            Location = dialog.SelectedPath;
        }
    }

    protected override bool CanApplyChanges()
    {
        // Directory.Exists returns false for a null path, so an unset Location also blocks
        // applying.
        return Name != string.Empty && Location != string.Empty && Directory.Exists(Location);
    }

    private bool IsValidFileName(string fileName)
    {
        char[] invalidCharacters = Path.GetInvalidFileNameChars();

        foreach (char c in fileName)
        {
            if (invalidCharacters.Contains(c))
            {
                return false;
            }
        }

        return true;
    }

    public string Name
    {
        get
        {
            return _name;
        }

        set
        {
            if (IsValidFileName(value))
            {
                _name = value;
            }
            // The notification is raised even when the value is rejected, so listeners re-read and
            // show the name that was kept.
            OnPropertyChanged(StringTable.Lookup(303940424));
        }
    }

    public string Location
    {
        get
        {
            return _location;
        }

        set
        {
            _location = value;
            OnPropertyChanged(StringTable.Lookup(303920436));
        }
    }

    private void OnBrowse(object a)
    {
        BrowseCommand();
    }
}

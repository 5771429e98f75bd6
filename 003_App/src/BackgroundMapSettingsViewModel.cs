/*
 * Holds the background map directory settings while the view is open and writes them back to the
 * settings store when it closes. The constructor starts from the stored collection, or from an
 * empty one when the store has none. Each Browse command opens a folder picker and writes the
 * result into one level, or several levels, of that collection. Stored settings change only
 * through OnClosed.
 */
using System.Windows.Input;
using Ookii.Dialogs.Wpf;
using LorroZo.Models;

public sealed class BackgroundMapSettingsViewModel : ViewModelBase
{
    BackgroundMapDirectoryCollection _backgroundMapDirectoryCollection;
    public BackgroundMapSettingsViewModel()
    {
        // An empty collection stands in for a missing stored one, so every Browse command has
        // Level1 to Level5 to write into.
        if (SettingsStore.GetBackgroundMapDirectories() != null)
            BackgroundMapDirectoryCollection = SettingsStore.GetBackgroundMapDirectories().CloneCollection();
        else
            BackgroundMapDirectoryCollection = new BackgroundMapDirectoryCollection();
    }


    protected override void OnClosed()
    {
        // Saving happens on every close; nothing in this class discards the edits made while the
        // view was open.
        SettingsStore.SetBackgroundMapDirectories(BackgroundMapDirectoryCollection);
        base.OnClosed();
    }

    /// <summary>
    /// Each read of the property builds a new RelayCommand. The command asks for one root folder
    /// and checks each of the five levels on its own. For example, a root holding only
    /// VectorMaps\Level1 and VectorMaps\Level3 turns on and sets levels 1 and 3, and levels 2, 4
    /// and 5 keep their old values.
    /// </summary>
    public ICommand BrowseVectorShoreline
    {
        get
        {
            return new RelayCommand(a =>
            {
                VistaFolderBrowserDialog fld = new VistaFolderBrowserDialog();
                fld.ShowNewFolderButton = false;
                var folderChoice = fld.ShowDialog();
                // Levels change only when the dialog returns true; a cancelled pick leaves the
                // collection as it was.
                if (folderChoice.Value)
                {
                    // The level path is the chosen folder joined to a fixed subfolder by plain
                    // string concatenation with a backslash.
                    if (System.IO.Directory.Exists(fld.SelectedPath + @"\VectorMaps\Level1"))
                    {
                        BackgroundMapDirectoryCollection.Level1.UseLevel = true;
                        BackgroundMapDirectoryCollection.Level1.Level = fld.SelectedPath + @"\VectorMaps\Level1";
                    }
                    if (System.IO.Directory.Exists(fld.SelectedPath + @"\VectorMaps\Level2"))
                    {
                        BackgroundMapDirectoryCollection.Level2.UseLevel = true;
                        BackgroundMapDirectoryCollection.Level2.Level = fld.SelectedPath + @"\VectorMaps\Level2";
                    }
                    if (System.IO.Directory.Exists(fld.SelectedPath + @"\VectorMaps\Level3"))
                    {
                        BackgroundMapDirectoryCollection.Level3.UseLevel = true;
                        BackgroundMapDirectoryCollection.Level3.Level = fld.SelectedPath + @"\VectorMaps\Level3";
                    }
                    if (System.IO.Directory.Exists(fld.SelectedPath + @"\VectorMaps\Level4"))
                    {
                        BackgroundMapDirectoryCollection.Level4.UseLevel = true;
                        BackgroundMapDirectoryCollection.Level4.Level = fld.SelectedPath + @"\VectorMaps\Level4";
                    }
                    if (System.IO.Directory.Exists(fld.SelectedPath + @"\VectorMaps\Level5"))
                    {
                        BackgroundMapDirectoryCollection.Level5.UseLevel = true;
                        BackgroundMapDirectoryCollection.Level5.Level = fld.SelectedPath + @"\VectorMaps\Level5";
                    }
                }
            });
        }
    }


    /// <summary>
    /// Replaces only level 1's path, using the picked folder or the old path on cancel; unlike the
    /// shoreline command it leaves UseLevel unchanged.
    /// </summary>
    public ICommand BrowseLevel1
    {
        get
        {
            return new RelayCommand(a =>
            {
                BackgroundMapDirectoryCollection.Level1.Level = GetDir(BackgroundMapDirectoryCollection.Level1.Level);
            });
        }
    }


    public ICommand BrowseLevel2
    {
        get
        {
            return new RelayCommand(a =>
            {
                BackgroundMapDirectoryCollection.Level2.Level = GetDir(BackgroundMapDirectoryCollection.Level2.Level);
            });
        }
    }


    public ICommand BrowseLevel3
    {
        get
        {
            return new RelayCommand(a =>
            {
                BackgroundMapDirectoryCollection.Level3.Level = GetDir(BackgroundMapDirectoryCollection.Level3.Level);
            });
        }
    }


    public ICommand BrowseLevel4
    {
        get
        {
            return new RelayCommand(a =>
            {
                BackgroundMapDirectoryCollection.Level4.Level = GetDir(BackgroundMapDirectoryCollection.Level4.Level);
            });

        }


    }

    public ICommand BrowseLevel5
    {
        get
        {
            return new RelayCommand(a =>
            {
                BackgroundMapDirectoryCollection.Level5.Level = GetDir(BackgroundMapDirectoryCollection.Level5.Level);
            });

        }


    }

    /// <summary>
    /// Returns the picked folder when the dialog is confirmed and otherwise returns current
    /// unchanged, so the caller's assignment does nothing on cancel. The current path is not used
    /// to preselect a folder.
    /// </summary>
    private string GetDir(string current)
    {
        VistaFolderBrowserDialog fld = new VistaFolderBrowserDialog();
        fld.ShowNewFolderButton = false;
        var folderChoice = fld.ShowDialog();
        if (folderChoice.Value)
        {
            return fld.SelectedPath;
        }
        return current;
    }

    /// <summary>
    /// Raises no change notification; the constructor is the only code here that assigns it.
    /// </summary>
    public BackgroundMapDirectoryCollection BackgroundMapDirectoryCollection
    {
        get { return _backgroundMapDirectoryCollection; }
        set { _backgroundMapDirectoryCollection = value; }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorroZo.Database;
using Views;

/// <summary>
/// Singleton that holds the open workspace's database connection and the in-memory asset and folder
/// lists, keyed by model type. Only types registered in the constructor can be added.
/// </summary>
public sealed class WorkspaceManager : ViewModelBase2
{
    #region Singleton

    /// <summary>
    /// Every asset type must have a collection here. AddAsset throws for unregistered types, and
    /// OpenWorkspace indexes these dictionaries directly.
    /// </summary>
    private WorkspaceManager()
    {
        WorkspaceAssets[typeof(LorroZo.Models.TideStation)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.GPSDepthTrack)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.WaypointCollection)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.Mosaic.SidescanMosaic)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.BackgroundImage)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.UserMap)] = new NotifyingCollection<NamedRecord>();
        WorkspaceAssets[typeof(LorroZo.Models.Project)] = new NotifyingCollection<NamedRecord>();


        // WorkspaceFolders
        WorkspaceFolders[typeof(LorroZo.Models.TideStation)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.GPSDepthTrack)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.WaypointCollection)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.Mosaic.SidescanMosaic)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.BackgroundImage)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.UserMap)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
        WorkspaceFolders[typeof(LorroZo.Models.Project)] = new NotifyingCollection<LorroZo.Models.WorkspaceFolder>();
    }
    
    public static WorkspaceManager Instance = new WorkspaceManager();
    #endregion

    private Dictionary<Type, NotifyingCollection<NamedRecord>> _workspaceAssets;
    private Dictionary<Type, NotifyingCollection<LorroZo.Models.WorkspaceFolder>> _workspaceFolders;

    public Dictionary<Type, NotifyingCollection<NamedRecord>> WorkspaceAssets
    {
        get
        {
            return _workspaceAssets ?? (_workspaceAssets = new Dictionary<Type, NotifyingCollection<NamedRecord>>());
        }
    }

    public Dictionary<Type, NotifyingCollection<LorroZo.Models.WorkspaceFolder>> WorkspaceFolders
    {
        get
        {
            return _workspaceFolders ?? (_workspaceFolders = new Dictionary<Type, NotifyingCollection<LorroZo.Models.WorkspaceFolder>>());
        }
    }

    public SQLiteDatabase DB { get; private set; }


    #region LiveData
    private TrackPointBatcher _liveTrack;

    public TrackPointBatcher LiveTrack
    {
        get
        {
            return _liveTrack;
        }
        set
        {
            if (_liveTrack != null)
            {
                _liveTrack.Detach();
            }
            _liveTrack = value;
        }
    }
    #endregion
    
    #region NewWorkspaceCreation

    /// <summary>
    /// This always returns true when it returns at all, because a missing file throws instead of
    /// returning false.
    /// </summary>
    private bool Connect(string filename)
    {
        if (!File.Exists(filename))
        {
            throw new Exception("Could not connect to workspace " + filename +
                ", file does not exist. If this file was moved, it will also need to be committed to source control.");
        }

        DB = new SQLiteDatabase(filename);
        
        DatabaseFullFilename = filename;

        return true;
    }
    
    /// <summary>
    /// An existing file is refused rather than overwritten. On success the new database has the
    /// embedded schema script applied and the version row stamped.
    /// </summary>
    public bool CreateWorkspace(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                MessageBoxHelper.ShowMessage(StringTable.Lookup(303893368), StringTable.Lookup(303893262), string.Format(StringTable.Lookup(303893289), path), null, false);
                return false;
            }

            try
            {
                SQLiteConnection.CreateFile(path);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(StringTable.Lookup(303941428), StringTable.Lookup(303893463), ex.Message, null, false);
                return false;
            }

            if (Connect(path))
            {
                var script = MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303893488));
                DB.ExecuteNonQuery(script, false);
                InitializeSettings(DB);
            }
        }
        catch (Exception ex)
        {
            ExceptionReporter.ReportException(ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clear the database
    /// </summary>
    public void ClearWorkspace()
    {
        // Strategies and live data are torn down before the asset lists are cleared, so that
        // nothing holds on to records that are being removed.
        MainViewHost.Instance.CloseAll();
        MainViewModel.DeleteAllLiveData();

        var feedbackTypes = new List<Type>()
        {
            typeof(LorroZo.Models.Project),
            typeof(LorroZo.Models.UserMap),
            typeof(LorroZo.Models.Mosaic.SidescanMosaic),
            typeof(LorroZo.Models.GPSDepthTrack),
            typeof(LorroZo.Models.WaypointCollection),
            typeof(LorroZo.Models.BackgroundImage)
        };

        // Clear them
        foreach (var feedbackType in feedbackTypes)
        {
            if (WorkspaceAssets.ContainsKey(feedbackType)&& WorkspaceAssets[feedbackType] != null)
                WorkspaceAssets[feedbackType].Clear();

        }

        // Tide stations are cleared with RemoveAllItems instead of Clear, so they follow a
        // different removal path from the other asset types.
        if (WorkspaceAssets.ContainsKey(typeof(LorroZo.Models.TideStation)))
            WorkspaceAssets[typeof(LorroZo.Models.TideStation)]?.RemoveAllItems();
        
        foreach (var folder in WorkspaceFolders)
        {
            folder.Value.Clear();
        }

        ResourceCleanup.Destroy();

        // The forced collection and finalizer wait release large resources, such as images and
        // mosaics, before the next workspace loads.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
    
    public void AddAsset(NamedRecord item)
    {
        if (!WorkspaceAssets.ContainsKey(item.GetType()))
        {
            throw new Exception(string.Format("The asset type {0} does not exist in the map.", item.GetType().ToString()));
        }

        WorkspaceAssets[item.GetType()].Add(item);
    }

    /// <summary>
    /// Writes the records to the workspace database and, when asked, lists them as workspace
    /// assets, so a record made outside the workspace (a track's review mosaic) is seen by export
    /// and import. Types without a repository are skipped.
    /// </summary>
    public void SelectObjects(IEnumerable<NamedRecord> items, bool addToWorkspace)
    {
        foreach (var item in items)
        {
            var repository = RepositoryFactory.GetEarlyBoundType(item.GetType(), DB);
            if (repository == null)
            {
                continue;
            }
            repository.Insert(item);
            if (addToWorkspace && !WorkspaceAssets[item.GetType()].Contains(item))
            {
                AddAsset(item);
            }
        }
    }

    #region Delete

    public static bool ShowWorkspaceDialog()
    {
        var window = new WorkspaceDialog
        {
            DataContext = new WarningMessage(),
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
        (Application.Current.MainWindow as MainWindow2).BeginBusy();
        var dialog = window.ShowDialog();
        (Application.Current.MainWindow as MainWindow2).EndBusy();
        return dialog.Value;
    }
    /// <summary>
    /// All items must share one runtime type, because a single repository is picked from that type.
    /// Mixed input throws partway through, after the earlier items have already been removed.
    /// </summary>
    public void DeleteAssets(IEnumerable<NamedRecord> items, bool promptUser)
    {
        if (promptUser && !ShowWorkspaceDialog()) return;
        Mouse.OverrideCursor = Cursors.Wait;
        Type typeToCheck = null;
        foreach (var item in items)
        {
            if (typeToCheck == null)
            {
                typeToCheck = item.GetType();
            }
            else if (typeToCheck != item.GetType())
            {
                throw new Exception("Developer error, containing more than one asset type");
            }
            InternalDeleteAsset(item);
            RecentFiles.GetInstance().RemoveAsset(item.GetType().ToString(), item.Id);
        }

        // An empty sequence leaves typeToCheck null, so the repository lookup is given a null
        // type.
        var mosaicManipulator = RepositoryFactory.GetEarlyBoundType(typeToCheck, DB);
        mosaicManipulator?.Delete(items);

        Mouse.OverrideCursor = null;
    }
    
    /// <summary>
    /// Records that are not in the workspace are ignored, so deleting the same item twice has no
    /// effect in memory.
    /// </summary>
    private void InternalDeleteAsset(NamedRecord item)
    {
        if (!WorkspaceAssets.ContainsKey(item.GetType()) || !WorkspaceAssets[item.GetType()].Contains(item))
        {
            return;
        }

        AssetUnloader.GetUnloader(item)?.Unload();

        var graphic = MainViewModel.FindViewModel(item, false);

        if (graphic != null)
        {
            MainViewHost.Instance.RemoveViewModel(graphic);

        }

        WorkspaceAssets[item.GetType()].Remove(item);
    }

    #endregion
    #region Edit
    
    public static void InitializeSettings(SQLiteDatabase connection)
    {
        // SQLite leaves foreign key enforcement off for each new connection, so it has to be
        // switched on here.
        connection.ExecuteNonQuery("PRAGMA foreign_keys = ON;", false);

        // Update (or create) version table
        var versionDataTable = connection.GetDataTable("SELECT * FROM Version");

        // The version row is stamped as 2.14. The upgrader compares stored numbers against this,
        // so it must be raised whenever the schema script changes.
        if (versionDataTable.Rows.Count == 0)
        {
            var versionDictionary = new Dictionary<string, string>();
            versionDictionary["MajorVersion"] = 2.ToString(CultureInfo.InvariantCulture);
            versionDictionary["MinorVersion"] = 14.ToString(CultureInfo.InvariantCulture);
            connection.Insert("Version", versionDictionary);
        }
        else
        {
            var versionDictionary = new Dictionary<string, string>();
            versionDictionary["MajorVersion"] = 2.ToString(CultureInfo.InvariantCulture);
            versionDictionary["MinorVersion"] = 14.ToString(CultureInfo.InvariantCulture);
            connection.Update("Version", versionDictionary, string.Format("rowid = {0}", (long)versionDataTable.Rows[0]["rowid"]));

        }
    }

    #endregion
    #endregion
    #region Assets
    

    public string CurrentWorkspaceDirectory { get; set; }

    public string DatabaseFullFilename {get; set;}

    /// <summary>
    /// Runs on the background worker. It first upgrades the database, then loads each asset type in
    /// turn. Folders come first because later loaders receive the partial assets dictionary.
    /// </summary>
    void SaveWorkspaceDialogViewModel_DoWork(object sender, DoWorkEventArgs e)
    {
        var projectFileTypes = new List<Type>()
        {
            typeof(LorroZo.Models.WorkspaceFolder),
            typeof(LorroZo.Models.TideStation),
            typeof(LorroZo.Models.GPSDepthTrack),
            typeof(LorroZo.Models.WaypointCollection),
            typeof(LorroZo.Models.BackgroundImage),
            typeof(LorroZo.Models.Project),
        };

        // Sidescan mosaics are loaded only when licensed, so unlicensed sessions end up with no
        // entry for that type.
        if (LicenseStatus.Instance.SideScanEnabled)
            projectFileTypes.Add(typeof(LorroZo.Models.Mosaic.SidescanMosaic));

        var args = e.Argument as ProgressReport;

        var taskName = args.TaskName;
        double totalSteps = 1;
        int completedSteps = 0;
        var worker = sender as BackgroundWorker;

        ProgressChangedEventHandler progressHandler = (_, p) =>
        {
            // Overall percent is the finished steps plus the current step's share. For example,
            // with 6 steps, 2 done and the current step at 50%: 2*100/6 + 50/6 ≈ 41.7.
            var percent = completedSteps * 100d / totalSteps + 1d / totalSteps * p.ProgressPercentage;
            var info = new ProgressInfo();
            info.SetProgressState((string)p.UserState);
            info.SetProgressValue(p.ProgressPercentage);
            worker.ReportProgress((int)percent, info);
        };

        args.TaskName = StringTable.Lookup(303892841);

        var progressManager = new DatabaseUpgrader(this.DB, progressHandler, args);

        progressManager.Save();

        // The upgrade phase used totalSteps = 1. The load phase resets the scale to one step per
        // type, plus one.
        totalSteps = projectFileTypes.Count + 1;
        completedSteps = 0;
        args.TaskName = taskName;
        args.OverallPercent = 0;
        args.ShowSubTasks = true;
        args.IsIndeterminate = false;
        
        var assets = new Dictionary<Type, List<NamedRecord>>();

        foreach (Type type in projectFileTypes)
        {
            var mosaicManipulator = RepositoryFactory.GetEarlyBoundType(type, this.DB);

            if (mosaicManipulator != null)
            {
                mosaicManipulator.ProgressChanged = progressHandler;
                
                assets[type] = mosaicManipulator.LoadAll(assets);
            }
            completedSteps++;
        }

        e.Result = assets;

    }

    public bool OpenWorkspace(string path)
    {
        try
        {
            Connect(path);


            // Check to see what version of the database we are using
            long existingDataFormatMajorVersion;
            long existingDataFormatMinorVersion;
            DatabaseUpgrader.LoadVersionNumbers(DB, out existingDataFormatMajorVersion, out existingDataFormatMinorVersion);

            CurrentWorkspaceDirectory = Path.GetDirectoryName(path);
            DatabaseFullFilename = path;

            // Version 1 files are never modified in place. The upgrade works on a "_1.1.rmws"
            // copy, and an existing copy is reused rather than replaced.
            if (existingDataFormatMajorVersion < 2)
            {
                var databaseConvertedFullFilename = Path.Combine(CurrentWorkspaceDirectory, Path.GetFileNameWithoutExtension(path) + "_1.1.rmws") ;

                if (!File.Exists(databaseConvertedFullFilename))
                {
                    File.Copy(DatabaseFullFilename, databaseConvertedFullFilename);
                }

                DatabaseFullFilename = databaseConvertedFullFilename;
                Connect(DatabaseFullFilename);
            }

            Dictionary<Type, List<NamedRecord>> assets = null;
            
            var window = new ProgressWindow
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            ProgressReport args = (new ProgressReport { TaskName = "Loading Workspace " + Path.GetFileName(path) + StringTable.Lookup(303941551), OverallPercent = 0, ShowSubTasks = true} );
           
            window.DataContext = args;

            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Owner = System.Windows.Application.Current.MainWindow;
            var worker = new BackgroundWorker { WorkerReportsProgress = true };

            worker.DoWork += new DoWorkEventHandler(SaveWorkspaceDialogViewModel_DoWork);
            // The UserState is always a ProgressInfo built by the DoWork handler.
            worker.ProgressChanged += (_, e) =>
            {
                args.OverallPercent = e.ProgressPercentage;
                args.SubTaskPercent = (e.UserState as ProgressInfo).GetProgressValue();
                args.ProgressState = (e.UserState as ProgressInfo).GetProgressState();
            };
            worker.RunWorkerCompleted += (_, e) =>
            {
                // On error the window closes without a DialogResult, so the load below is skipped
                // and false is returned.
                if (e.Error != null)
                {
                    ExceptionReporter.ReportException(e.Error);
                    window.Close();
                    return;
                }
                assets = e.Result as Dictionary<Type,List<NamedRecord>>;

                window.DialogResult = true;
            };
           

            worker.RunWorkerAsync(args);
            window.ShowDialog();

            var dialog = window.DialogResult;

            // Load
            if (dialog != null && dialog.Value && assets != null)
            {
                // Clear

                ClearWorkspace();
                
                List<NamedRecord> folders = null;
                assets.TryGetValue(typeof(LorroZo.Models.WorkspaceFolder), out folders);

                // Folders are taken out of assets so that they are not added as ordinary assets.
                // The folder loop below assumes they were loaded, because it indexes folders
                // unconditionally.
                if (folders!=null)
                {
                    assets.Remove(typeof(LorroZo.Models.WorkspaceFolder));
                }

                
                foreach (var item in assets)
                {
                    foreach (var asset in item.Value)
                    {
                        WorkspaceAssets[item.Key].Add(asset);
                    }
                }

                foreach (var folderType in assets)
                {
                    var objects = (folders.Where(_ => (_ as LorroZo.Models.WorkspaceFolder).AssetType == folderType.Key)).Cast<LorroZo.Models.WorkspaceFolder>();
                    WorkspaceFolders[folderType.Key].AddRangeAndNotify(objects);
                }
            }
            else
            {
                return false;
            }
            
            RecentFiles.GetInstance().SetDatabase(DB);
            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
        }
        catch (Exception ex)
        {
            ExceptionReporter.ReportException(ex);
            return false;                
        }

        return true;
    }
    #endregion
    #region Static Functions

    /// <summary>
    /// Creates the file, clears the old workspace, and seeds the new one with an empty waypoint
    /// collection.
    /// </summary>
    public static bool NewWorkspace(string path)
    {
        if (Instance.CreateWorkspace(path))
        {
            Instance.ClearWorkspace();

            RecentFiles.GetInstance().SetDatabase(Instance.DB);

            AppState.AddRecentWorkspaceFile(path);

            System.Windows.Application.Current.MainWindow.Title = "LorroZo - " + Path.GetFileNameWithoutExtension(path);

            Instance.CurrentWorkspaceDirectory = Path.GetDirectoryName(path);

            WaypointCollectionCommand.CreateWaypointCollection("New workspace created", 0);

            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
            
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool OpenExistingWorkspace(string filename)
    {
        if (Instance.OpenWorkspace(filename))
        {
            AppState.AddRecentWorkspaceFile(filename);

            MainViewModel.Instance.WorkspaceStartupDialogViewModel.LoadRecentWorkspaces();

            System.Windows.Application.Current.MainWindow.Title = "LorroZo - " + Path.GetFileNameWithoutExtension(filename);

            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    /// <summary>
    /// Carries the sub-task text and percent from the worker to the UI thread through
    /// ReportProgress.
    /// </summary>
    internal sealed class ProgressInfo
    {
        private string _progressState;
        private double _progressValue;

        public string GetProgressState()
        {
            return _progressState;
        }

        public void SetProgressState(string value)
        {
            _progressState = value;
        }

        public double GetProgressValue()
        {
            return _progressValue;
        }

        public void SetProgressValue(double value)
        {
            _progressValue = value;
        }
    }
}

/*
 * Holds the application-wide workspace state in one static instance, created when the class is
 * first used. The constructor registers seven model types as keys in both the asset map and the
 * folder map, and AddAsset accepts a record only if its exact runtime type is one of those keys.
 * Connect opens the SQLite workspace file and records its path. InitializeSettings turns on
 * foreign keys and stamps the Version table with 2.14. The live track slot detaches the previous
 * batcher whenever a new one is assigned.
 */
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

public sealed partial class WorkspaceManager : ViewModelBase2
{
    #region Singleton

    private WorkspaceManager()
    {
        // The lazy getter creates the dictionary on this first access. A model type that is not
        // registered here makes AddAsset throw.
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
            // Created on first access, so the maps exist before the constructor fills them.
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
            // The old batcher is detached before it is replaced, and assigning null just detaches
            // and clears it.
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
    /// Throws instead of letting SQLite create a new empty file at a missing path. It returns true
    /// whenever it does not throw.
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
    
    
    public void AddAsset(NamedRecord item)
    {
        // Matching uses GetType(), so a subclass of a registered type has no entry and is
        // rejected.
        if (!WorkspaceAssets.ContainsKey(item.GetType()))
        {
            throw new Exception(string.Format("The asset type {0} does not exist in the map.", item.GetType().ToString()));
        }

        WorkspaceAssets[item.GetType()].Add(item);
    }


    #region Edit
    
    public static void InitializeSettings(SQLiteDatabase connection)
    {
        connection.ExecuteNonQuery("PRAGMA foreign_keys = ON;", false);

        // Update (or create) version table
        var versionDataTable = connection.GetDataTable("SELECT * FROM Version");

        // An empty Version table gets a new row. Otherwise the first row is overwritten by its
        // rowid, so every call leaves the version at 2.14.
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


    #endregion

    /// <summary>
    /// Plain holder for a progress message and a numeric value. It has no validation and raises no
    /// change notifications.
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

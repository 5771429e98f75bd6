using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Database;

/// <summary>
/// The workspace's recently viewed assets: each asset view closed records its asset (type name
/// and id) with the state the view saved. Read from the workspace when it opens, written back on
/// Save.
/// </summary>
public sealed class RecentFiles
{
    private static RecentFiles _instance;

    private readonly List<KeyValuePair<string, long>> _assets = new List<KeyValuePair<string, long>>();
    private readonly List<string> _states = new List<string>();
    private SQLiteDatabase _database;

    public static RecentFiles GetInstance()
    {
        return _instance ?? (_instance = new RecentFiles());
    }

    public void SetDatabase(SQLiteDatabase database)
    {
        _database = database;
        _assets.Clear();
        _states.Clear();
        foreach (DataRow row in database.GetDataTable("SELECT AssetType, AssetId, State FROM RecentAssets ORDER BY Id").Rows)
        {
            _assets.Add(new KeyValuePair<string, long>((string)row["AssetType"], (long)row["AssetId"]));
            _states.Add(row["State"] as string);
        }
    }

    /// <summary>
    /// Records the asset of a closed view as the most recent, with the view's state. A view that
    /// shows no workspace asset is not recorded.
    /// </summary>
    public void CloseUpdates(ViewModelBase3 viewModel)
    {
        var asset = WorkspaceManager.Instance.WorkspaceAssets.Values.SelectMany(a => a).FirstOrDefault(a => a.Name == viewModel.Name);
        if (asset != null)
        {
            RemoveAsset(asset.GetType().ToString(), asset.Id);
            _assets.Insert(0, new KeyValuePair<string, long>(asset.GetType().ToString(), asset.Id));
            _states.Insert(0, viewModel.serialize_state());
        }
    }

    public void RemoveAsset(string assetType, long id)
    {
        var index = _assets.IndexOf(new KeyValuePair<string, long>(assetType, id));
        if (index >= 0)
        {
            _assets.RemoveAt(index);
            _states.RemoveAt(index);
        }
    }

    /// <summary>
    /// Does nothing before a workspace is open.
    /// </summary>
    public void Save()
    {
        if (_database == null)
        {
            return;
        }
        using (var cnn = new SQLiteConnection(_database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM RecentAssets";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "INSERT INTO RecentAssets (AssetType, AssetId, State) VALUES (@AssetType, @AssetId, @State)";
                for (int i = 0; i < _assets.Count; i++)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@AssetType", _assets[i].Key);
                    cmd.Parameters.AddWithValue("@AssetId", _assets[i].Value);
                    cmd.Parameters.AddWithValue("@State", _states[i]);
                    cmd.ExecuteNonQuery();
                }
            }
            txn.Commit();
        }
    }
}

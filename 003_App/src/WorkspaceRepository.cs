using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models;

/// <summary>
/// Stores the asset tree's folders in WorkspaceFolders (the asset type by its full name) and what
/// each folder holds in WorkspaceFolderItems: an asset or a subfolder by its id.
/// </summary>
public sealed class WorkspaceRepository : RepositoryBase
{
    public WorkspaceRepository(SQLiteDatabase database) : base(database) { }

    public override long Insert(NamedRecord record)
    {
        var folder = record as WorkspaceFolder;
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("INSERT INTO WorkspaceFolders (Name, AssetType) VALUES (@Name, @AssetType)", cnn))
            {
                cmd.Parameters.AddWithValue("@Name", folder.Name);
                cmd.Parameters.AddWithValue("@AssetType", folder.AssetType.FullName);
                cmd.ExecuteNonQuery();
                folder.Id = cnn.LastInsertRowId;
            }
        }
        return folder.Id;
    }

    /// <summary>
    /// Throws when no folder has the id.
    /// </summary>
    public override NamedRecord Load(long id)
    {
        return LoadWhere("WHERE Id = @Id", id).SingleOrDefault()
            ?? throw new KeyNotFoundException("No workspace folder " + id);
    }

    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> loaded)
    {
        return LoadWhere(string.Empty, 0);
    }

    private List<NamedRecord> LoadWhere(string where, long id)
    {
        var folders = new List<NamedRecord>();
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("SELECT Id, Name, AssetType FROM WorkspaceFolders " + where + " ORDER BY Id", cnn))
            {
                cmd.Parameters.AddWithValue("@Id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var assetType = typeof(WorkspaceFolder).Assembly.GetType(reader.GetString(2));
                        folders.Add(new WorkspaceFolder(assetType, reader.IsDBNull(1) ? null : reader.GetString(1)) { Id = reader.GetInt64(0) });
                    }
                }
            }
        }
        return folders;
    }

    /// <summary>
    /// Where each stored asset and subfolder sits: (item id, is a folder) to the id of its folder.
    /// </summary>
    public Dictionary<Tuple<long, bool>, long> LoadFolderItems()
    {
        var places = new Dictionary<Tuple<long, bool>, long>();
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("SELECT FolderId, ItemId, IsFolder FROM WorkspaceFolderItems", cnn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    places[Tuple.Create(reader.GetInt64(1), reader.GetBoolean(2))] = reader.GetInt64(0);
            }
        }
        return places;
    }

    public void UpdateModel(WorkspaceFolder folder)
    {
        Execute("UPDATE WorkspaceFolders SET Name = @Name WHERE Id = @Id", folder.Id, new NamedRecord[0], false, folder.Name);
    }

    public void InsertModels(WorkspaceFolder folder, List<NamedRecord> models)
    {
        Execute("INSERT INTO WorkspaceFolderItems (FolderId, ItemId, IsFolder) VALUES (@FolderId, @ItemId, @IsFolder)", folder.Id, models, false);
    }

    public void InsertFolders(WorkspaceFolder folder, List<WorkspaceFolder> folders)
    {
        Execute("INSERT INTO WorkspaceFolderItems (FolderId, ItemId, IsFolder) VALUES (@FolderId, @ItemId, @IsFolder)", folder.Id, folders, true);
    }

    public void RemoveModels(WorkspaceFolder folder, List<NamedRecord> models)
    {
        Execute("DELETE FROM WorkspaceFolderItems WHERE FolderId = @FolderId AND ItemId = @ItemId AND IsFolder = @IsFolder", folder.Id, models, false);
    }

    public void RemoveFolders(WorkspaceFolder folder, List<WorkspaceFolder> folders)
    {
        Execute("DELETE FROM WorkspaceFolderItems WHERE FolderId = @FolderId AND ItemId = @ItemId AND IsFolder = @IsFolder", folder.Id, folders, true);
    }

    /// <summary>
    /// A deleted folder leaves its place and its contents, which go back to the root.
    /// </summary>
    public override void Delete(IEnumerable<NamedRecord> records)
    {
        Execute("DELETE FROM WorkspaceFolderItems WHERE FolderId = @ItemId OR (ItemId = @ItemId AND IsFolder = @IsFolder);" +
                "DELETE FROM WorkspaceFolders WHERE Id = @ItemId", -1, records, true);
    }

    /// <summary>
    /// Runs the statement once per record, or once when there are none.
    /// </summary>
    private void Execute(string sql, long folderId, IEnumerable<NamedRecord> records, bool isFolder, string name = null)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = new SQLiteCommand(sql, cnn))
            {
                cmd.Parameters.AddWithValue("@Id", folderId);
                cmd.Parameters.AddWithValue("@Name", name);
                cmd.Parameters.AddWithValue("@FolderId", folderId);
                cmd.Parameters.AddWithValue("@ItemId", 0L);
                cmd.Parameters.AddWithValue("@IsFolder", isFolder);
                if (!records.Any())
                    cmd.ExecuteNonQuery();
                foreach (var record in records)
                {
                    cmd.Parameters["@ItemId"].Value = record.Id;
                    cmd.ExecuteNonQuery();
                }
            }
            txn.Commit();
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorroZo.Database;

/// <summary>
/// The base of the asset repositories: each stores one kind of workspace asset in the workspace
/// database. WorkspaceManager loads and deletes assets through it, picked by RepositoryFactory.
/// </summary>
public abstract class RepositoryBase
{
    /// <summary>
    /// Dates are stored as UTC text in the round-trip format, which DateTimeOffset.Parse reads back.
    /// </summary>
    protected const string UTCDateStorageFormat = "o";

    protected readonly SQLiteDatabase Database;

    /// <summary>
    /// The table of the repository's own rows, for those that name it.
    /// </summary>
    protected readonly string _tableName;

    /// <summary>
    /// Set by the caller to hear the progress of LoadAll.
    /// </summary>
    public ProgressChangedEventHandler ProgressChanged;

    protected RepositoryBase(SQLiteDatabase database)
    {
        Database = database;
    }

    protected RepositoryBase(SQLiteDatabase database, string tableName) : this(database)
    {
        _tableName = tableName;
    }

    /// <summary>
    /// Writes a new asset and returns its id.
    /// </summary>
    public abstract long Insert(NamedRecord record);

    public abstract NamedRecord Load(long id);

    /// <summary>
    /// Reads every asset of the kind. The assets loaded before are passed in for those that refer
    /// to them.
    /// </summary>
    public abstract List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> loaded);

    public abstract void Delete(IEnumerable<NamedRecord> records);
}

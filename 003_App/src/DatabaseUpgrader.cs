using System;
using System.ComponentModel;
using System.Globalization;
using LorroZo.Database;

/// <summary>
/// Brings an opened workspace database up to the schema version the App writes (2.14, the one
/// WorkspaceManager.InitializeSettings stamps). No upgrade steps from older versions are known, so
/// an older database is refused rather than loaded with the wrong tables.
/// </summary>
public sealed class DatabaseUpgrader
{
    private const long CurrentMajorVersion = 2;
    private const long CurrentMinorVersion = 14;

    private readonly SQLiteDatabase _database;
    private readonly ProgressChangedEventHandler _progressChanged;
    private readonly ProgressReport _report;

    public DatabaseUpgrader(SQLiteDatabase database, ProgressChangedEventHandler progressChanged, ProgressReport report)
    {
        _database = database;
        _progressChanged = progressChanged;
        _report = report;
    }

    /// <summary>
    /// Reads the version row; a database without one reads as version 0.0.
    /// </summary>
    public static void LoadVersionNumbers(SQLiteDatabase database, out long majorVersion, out long minorVersion)
    {
        var versionDataTable = database.GetDataTable("SELECT MajorVersion, MinorVersion FROM Version");
        majorVersion = 0;
        minorVersion = 0;
        if (versionDataTable.Rows.Count > 0)
        {
            majorVersion = Convert.ToInt64(versionDataTable.Rows[0]["MajorVersion"], CultureInfo.InvariantCulture);
            minorVersion = Convert.ToInt64(versionDataTable.Rows[0]["MinorVersion"], CultureInfo.InvariantCulture);
        }
    }

    public void Save()
    {
        _progressChanged?.Invoke(this, new ProgressChangedEventArgs(0, _report.TaskName));

        long majorVersion;
        long minorVersion;
        LoadVersionNumbers(_database, out majorVersion, out minorVersion);

        if (majorVersion < CurrentMajorVersion || (majorVersion == CurrentMajorVersion && minorVersion < CurrentMinorVersion))
        {
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                "No upgrade is known from workspace version {0}.{1} to {2}.{3}.", majorVersion, minorVersion, CurrentMajorVersion, CurrentMinorVersion));
        }

        _progressChanged?.Invoke(this, new ProgressChangedEventArgs(100, _report.TaskName));
    }
}

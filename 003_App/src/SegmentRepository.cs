using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Models.Mosaic;

/// <summary>
/// Stores sidescan mosaics in SidescanMosaics, their segments in SidescanSegments, and the
/// settings of both in SidescanMosaicSettings. A segment row names its track, which must be
/// loaded in the workspace for the segment to load.
/// </summary>
public sealed class SegmentRepository : RepositoryBase
{
    private const string SettingsColumns = "PaletteName, NoiseReductionPasses, NoiseReduction, UseSharpening, BlurRadius, Sharpening, " +
        "DisplayMode, MinCurveRadius, MaxSpeedMPS, Brightness, Contrast, AGInfluence, Opacity, Gain, SpreadingLoss, AlongTrackPadding, " +
        "CrossTrackPadding, DepthLineOpacity";
    private const string SegmentColumns = "MosaicId, TrackId, SegmentIndex, StartTimeMS, EndTimeMS, EffectiveStartMS, EffectiveEndMS, " +
        "DepthOffset, RangePortLower, RangePortUpper, RangeStarboardLower, RangeStarboardUpper, Visible, SettingsId";

    public SegmentRepository(SQLiteDatabase database) : base(database) { }

    /// <summary>
    /// Writes a mosaic, its settings and its unsaved segments, and returns its id. A mosaic with an
    /// id (a stored one) is written over its row, as when it is renamed.
    /// </summary>
    public override long Insert(NamedRecord record)
    {
        var mosaic = (SidescanMosaic)record;
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            long settingsId = mosaic.Properties.Id >= 0 ? mosaic.Properties.Id : InsertSettings(cnn, mosaic.Properties);
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "INSERT OR REPLACE INTO SidescanMosaics (Id, Name, SettingsId) VALUES (@Id, @Name, @SettingsId)";
                cmd.Parameters.AddWithValue("@Id", mosaic.Id >= 0 ? (object)mosaic.Id : DBNull.Value);
                cmd.Parameters.AddWithValue("@Name", mosaic.Name);
                cmd.Parameters.AddWithValue("@SettingsId", settingsId);
                cmd.ExecuteNonQuery();
                mosaic.Id = cnn.LastInsertRowId;
            }
            txn.Commit();
        }
        foreach (var segment in mosaic.SidescanSegments.Where(s => s.Id < 0))
        {
            SaveSegment(mosaic.Id, segment);
        }
        return mosaic.Id;
    }

    public override NamedRecord Load(long id)
    {
        return LoadWhere("WHERE Id = @Id", id, LoadedTracks()).SingleOrDefault()
            ?? throw new KeyNotFoundException("No sidescan mosaic " + id);
    }

    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> loaded)
    {
        List<NamedRecord> tracks;
        loaded.TryGetValue(typeof(GPSDepthTrack), out tracks);
        return LoadWhere(string.Empty, 0, (tracks ?? new List<NamedRecord>()).Cast<GPSDepthTrack>()).Cast<NamedRecord>().ToList();
    }

    public override void Delete(IEnumerable<NamedRecord> records)
    {
        Execute("DELETE FROM SidescanMosaicSettings WHERE Id IN (SELECT SettingsId FROM SidescanSegments WHERE MosaicId = @Id) " +
                "OR Id IN (SELECT SettingsId FROM SidescanMosaics WHERE Id = @Id); " +
                "DELETE FROM SidescanSegments WHERE MosaicId = @Id; DELETE FROM SidescanMosaics WHERE Id = @Id",
            records.Select(r => r.Id));
    }

    /// <summary>
    /// Writes stored settings over their row.
    /// </summary>
    public void Update(SidescanMosaicSettings settings)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "UPDATE SidescanMosaicSettings SET " + Assignments(SettingsColumns) + " WHERE Id = @Id";
                AddSettings(cmd, settings);
                cmd.Parameters.AddWithValue("@Id", settings.Id);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// The last stored segment cut from the track, in any mosaic; null when there is none.
    /// </summary>
    public SidescanTrackView FindByTrack(GPSDepthTrack track)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            return ReadSegments(cnn, "WHERE TrackId = @Id ORDER BY Id DESC LIMIT 1", track.Id, new[] { track }, null).FirstOrDefault();
        }
    }

    /// <summary>
    /// Writes a new segment of the mosaic with its own settings and gives it the new row's id.
    /// </summary>
    public void SaveSegment(long mosaicId, SidescanTrackView segment)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            segment.Properties.Id = InsertSettings(cnn, segment.Properties);
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO SidescanSegments (" + SegmentColumns + ") VALUES (" + Parameters(SegmentColumns) + ")";
                AddSegment(cmd, mosaicId, segment);
                cmd.ExecuteNonQuery();
                segment.Id = cnn.LastInsertRowId;
            }
            txn.Commit();
        }
    }

    /// <summary>
    /// Writes a stored segment's window, ranges and visibility over its row.
    /// </summary>
    public void UpdateSegment(SidescanTrackView segment)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "UPDATE SidescanSegments SET " + Assignments(SegmentColumns) + " WHERE Id = @Id";
                AddSegment(cmd, segment.GetMosaic().Id, segment);
                cmd.Parameters.AddWithValue("@Id", segment.Id);
                cmd.ExecuteNonQuery();
            }
        }
    }

    public void DeleteSegments(IEnumerable<SidescanTrackView> segments)
    {
        Execute("DELETE FROM SidescanMosaicSettings WHERE Id IN (SELECT SettingsId FROM SidescanSegments WHERE Id = @Id); " +
                "DELETE FROM SidescanSegments WHERE Id = @Id", segments.Select(s => s.Id));
    }

    private void Execute(string sql, IEnumerable<long> ids)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@Id", 0L);
                foreach (var id in ids)
                {
                    cmd.Parameters["@Id"].Value = id;
                    cmd.ExecuteNonQuery();
                }
            }
            txn.Commit();
        }
    }

    private static IEnumerable<GPSDepthTrack> LoadedTracks()
    {
        NotifyingCollection<NamedRecord> tracks;
        return WorkspaceManager.Instance.WorkspaceAssets.TryGetValue(typeof(GPSDepthTrack), out tracks) ? tracks.Cast<GPSDepthTrack>() : new GPSDepthTrack[0];
    }

    private List<SidescanMosaic> LoadWhere(string where, long id, IEnumerable<GPSDepthTrack> tracks)
    {
        var mosaics = new List<SidescanMosaic>();
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var rows = new List<Tuple<long, string, long>>();
            using (var cmd = new SQLiteCommand("SELECT Id, Name, SettingsId FROM SidescanMosaics " + where + " ORDER BY Id", cnn))
            {
                cmd.Parameters.AddWithValue("@Id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(Tuple.Create(reader.GetInt64(0), reader.IsDBNull(1) ? null : reader.GetString(1), reader.GetInt64(2)));
                }
            }
            foreach (var row in rows)
            {
                var mosaic = new SidescanMosaic(row.Item2, row.Item1, ReadSettings(cnn, row.Item3));
                mosaic.AddSegments(ReadSegments(cnn, "WHERE MosaicId = @Id ORDER BY SegmentIndex", row.Item1, tracks, mosaic));
                mosaics.Add(mosaic);
            }
        }
        return mosaics;
    }

    /// <summary>
    /// Rows whose track is not among those given are skipped.
    /// </summary>
    private static List<SidescanTrackView> ReadSegments(SQLiteConnection cnn, string where, long id, IEnumerable<GPSDepthTrack> tracks, SidescanMosaic mosaic)
    {
        var byId = tracks.GroupBy(t => t.Id).ToDictionary(g => g.Key, g => g.First());
        var rows = new List<object[]>();
        using (var cmd = new SQLiteCommand("SELECT Id, " + SegmentColumns + " FROM SidescanSegments " + where, cnn))
        {
            cmd.Parameters.AddWithValue("@Id", id);
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
            }
        }
        var segments = new List<SidescanTrackView>();
        foreach (var r in rows)
        {
            GPSDepthTrack track;
            if (!byId.TryGetValue(Convert.ToInt64(r[2]), out track))
                continue;
            var segment = new SidescanTrackView(track, mosaic, Convert.ToInt32(r[3]), Convert.ToInt32(r[4]), Convert.ToInt32(r[5]),
                ReadSettings(cnn, Convert.ToInt64(r[14])), Convert.ToInt64(r[0]));
            segment.SetEffectiveStart(Convert.ToInt32(r[6]));
            segment.SetEffectiveEnd(Convert.ToInt32(r[7]));
            segment.DepthOffset = Convert.ToSingle(r[8]);
            segment.RangePort = new SidescanRange(Convert.ToDouble(r[9]), Convert.ToDouble(r[10]));
            segment.RangeStarboard = new SidescanRange(Convert.ToDouble(r[11]), Convert.ToDouble(r[12]));
            segment.Visible = Convert.ToBoolean(r[13]);
            segments.Add(segment);
        }
        return segments;
    }

    private static long InsertSettings(SQLiteConnection cnn, SidescanMosaicSettings settings)
    {
        using (var cmd = cnn.CreateCommand())
        {
            cmd.CommandText = "INSERT INTO SidescanMosaicSettings (" + SettingsColumns + ") VALUES (" + Parameters(SettingsColumns) + ")";
            AddSettings(cmd, settings);
            cmd.ExecuteNonQuery();
            settings.Id = cnn.LastInsertRowId;
            return settings.Id;
        }
    }

    /// <summary>
    /// New unstored settings when the row is missing.
    /// </summary>
    private static SidescanMosaicSettings ReadSettings(SQLiteConnection cnn, long id)
    {
        using (var cmd = new SQLiteCommand("SELECT " + SettingsColumns + " FROM SidescanMosaicSettings WHERE Id = @Id", cnn))
        {
            cmd.Parameters.AddWithValue("@Id", id);
            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                    return new SidescanMosaicSettings();
                var settings = new SidescanMosaicSettings(id)
                {
                    NoiseReductionPasses = reader.GetInt32(1),
                    NoiseReduction = reader.GetBoolean(2),
                    UseSharpening = reader.GetBoolean(3),
                    BlurRadius = reader.GetInt32(4),
                    Sharpening = (float)reader.GetDouble(5),
                    DisplayMode = (SidescanMosaic.MosaicDisplayMode)Enum.Parse(typeof(SidescanMosaic.MosaicDisplayMode), reader.GetString(6)),
                    MinCurveRadius = reader.GetInt32(7),
                    MaxSpeedMPS = reader.GetDouble(8),
                    Brightness = reader.GetInt32(9),
                    Contrast = reader.GetInt32(10),
                    AGInfluence = (float)reader.GetDouble(11),
                    Opacity = reader.GetDouble(12),
                    Gain = reader.GetInt32(13),
                    SpreadingLoss = reader.GetInt32(14),
                    AlongTrackPadding = reader.GetInt32(15),
                    CrossTrackPadding = reader.GetInt32(16),
                    DepthLineOpacity = reader.GetDouble(17)
                };
                settings.SetName(reader.GetString(0));
                return settings;
            }
        }
    }

    private static void AddSettings(SQLiteCommand cmd, SidescanMosaicSettings s)
    {
        object[] values = { s.GetName(), s.NoiseReductionPasses, s.NoiseReduction, s.UseSharpening, s.BlurRadius, s.Sharpening,
            s.DisplayMode.ToString(), s.MinCurveRadius, s.MaxSpeedMPS, s.Brightness, s.Contrast, s.AGInfluence, s.Opacity, s.Gain, s.SpreadingLoss,
            s.AlongTrackPadding, s.CrossTrackPadding, s.DepthLineOpacity };
        AddValues(cmd, SettingsColumns, values);
    }

    private static void AddSegment(SQLiteCommand cmd, long mosaicId, SidescanTrackView s)
    {
        object[] values = { mosaicId, s.Track.Id, s.GetIndex(), s.StartTimeMS, s.EndTimeMS, s.GetEffectiveStart(), s.GetEffectiveEnd(),
            s.DepthOffset, s.RangePort.lower_limit, s.RangePort.upper_limit, s.RangeStarboard.lower_limit, s.RangeStarboard.upper_limit,
            s.Visible, s.Properties.Id };
        AddValues(cmd, SegmentColumns, values);
    }

    private static string Parameters(string columns)
    {
        return string.Join(", ", columns.Split(',').Select(c => "@" + c.Trim()));
    }

    private static string Assignments(string columns)
    {
        return string.Join(", ", columns.Split(',').Select(c => c.Trim() + " = @" + c.Trim()));
    }

    private static void AddValues(SQLiteCommand cmd, string columns, object[] values)
    {
        var names = columns.Split(',').Select(c => "@" + c.Trim()).ToArray();
        for (int i = 0; i < names.Length; i++)
            cmd.Parameters.AddWithValue(names[i], values[i]);
    }
}

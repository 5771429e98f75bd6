using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models;

/// <summary>
/// Stores tide stations in TideStations and their tide points in TideStationPoints, the times in
/// UTC ticks.
/// </summary>
public sealed class TideStationRepository : RepositoryBase
{
    public TideStationRepository(SQLiteDatabase database) : base(database) { }

    public override long Insert(NamedRecord record)
    {
        var station = record as TideStation;
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO TideStations (Name, TimeZone) VALUES (@Name, @TimeZone)";
                cmd.Parameters.AddWithValue("@Name", station.Name);
                cmd.Parameters.AddWithValue("@TimeZone", station.TimeZone?.Id);
                cmd.ExecuteNonQuery();
                station.Id = cnn.LastInsertRowId;
            }
            InsertPoints(cnn, station);
            txn.Commit();
        }
        return station.Id;
    }

    /// <summary>
    /// Writes the name, time zone and points of a stored station; its old points are replaced.
    /// </summary>
    public void UpdateTideStation(TideStation station)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "UPDATE TideStations SET Name = @Name, TimeZone = @TimeZone WHERE Id = @Id;" +
                                  "DELETE FROM TideStationPoints WHERE TideStationId = @Id";
                cmd.Parameters.AddWithValue("@Name", station.Name);
                cmd.Parameters.AddWithValue("@TimeZone", station.TimeZone?.Id);
                cmd.Parameters.AddWithValue("@Id", station.Id);
                cmd.ExecuteNonQuery();
            }
            InsertPoints(cnn, station);
            txn.Commit();
        }
    }

    private static void InsertPoints(SQLiteConnection cnn, TideStation station)
    {
        using (var cmd = cnn.CreateCommand())
        {
            cmd.CommandText = "INSERT INTO TideStationPoints (TideStationId, TimeUtcTicks, DepthCM) VALUES (@TideStationId, @Time, @DepthCM)";
            cmd.Parameters.AddWithValue("@TideStationId", station.Id);
            cmd.Parameters.AddWithValue("@Time", 0L);
            cmd.Parameters.AddWithValue("@DepthCM", 0d);
            foreach (var point in station.TidePoints)
            {
                cmd.Parameters["@Time"].Value = point.Time.UtcTicks;
                cmd.Parameters["@DepthCM"].Value = point.Depth_cm;
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Throws when no station has the id. A time zone unknown to the system throws too.
    /// </summary>
    public override NamedRecord Load(long id)
    {
        return LoadWhere("WHERE Id = @Id", id).SingleOrDefault()
            ?? throw new KeyNotFoundException("No tide station " + id);
    }

    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> loaded)
    {
        return LoadWhere(string.Empty, 0).Cast<NamedRecord>().ToList();
    }

    private List<TideStation> LoadWhere(string where, long id)
    {
        var stations = new List<TideStation>();
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand("SELECT Id, Name, TimeZone FROM TideStations " + where + " ORDER BY Id", cnn))
            {
                cmd.Parameters.AddWithValue("@Id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        stations.Add(new TideStation(reader.GetInt64(0))
                        {
                            Name = reader.IsDBNull(1) ? null : reader.GetString(1),
                            TimeZone = reader.IsDBNull(2) ? null : TimeZoneInfo.FindSystemTimeZoneById(reader.GetString(2))
                        });
                    }
                }
            }
            foreach (var station in stations)
                station.TidePoints = LoadPoints(cnn, station.Id);
        }
        return stations;
    }

    private static List<TideOffsetPoint> LoadPoints(SQLiteConnection cnn, long stationId)
    {
        var points = new List<TideOffsetPoint>();
        using (var cmd = new SQLiteCommand("SELECT TimeUtcTicks, DepthCM FROM TideStationPoints WHERE TideStationId = @Id", cnn))
        {
            cmd.Parameters.AddWithValue("@Id", stationId);
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    points.Add(new TideOffsetPoint { Time = new DateTimeOffset(reader.GetInt64(0), TimeSpan.Zero), Depth_cm = reader.GetDouble(1) });
            }
        }
        return points;
    }

    public override void Delete(IEnumerable<NamedRecord> records)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM TideStationPoints WHERE TideStationId = @Id; DELETE FROM TideStations WHERE Id = @Id";
                cmd.Parameters.AddWithValue("@Id", 0L);
                foreach (var record in records)
                {
                    cmd.Parameters["@Id"].Value = record.Id;
                    cmd.ExecuteNonQuery();
                }
            }
            txn.Commit();
        }
    }

    /// <summary>
    /// Stores a user tide point in its set; a point already stored at the same time is replaced,
    /// as UserTidePoints does in memory.
    /// </summary>
    public void InsertTidePoint(long setId, TideOffsetPoint point)
    {
        ExecuteTidePoint("DELETE FROM UserTidePoints WHERE SetId = @SetId AND TimeUtcTicks = @Time;" +
                         "INSERT INTO UserTidePoints (SetId, TimeUtcTicks, DepthCM) VALUES (@SetId, @Time, @DepthCM)", setId, point);
    }

    /// <summary>
    /// Removes the user tide point of the set stored at the point's time.
    /// </summary>
    public void DeleteTidePoint(long setId, TideOffsetPoint point)
    {
        ExecuteTidePoint("DELETE FROM UserTidePoints WHERE SetId = @SetId AND TimeUtcTicks = @Time", setId, point);
    }

    private void ExecuteTidePoint(string sql, long setId, TideOffsetPoint point)
    {
        using (var cnn = new SQLiteConnection(Database.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand(sql, cnn))
            {
                cmd.Parameters.AddWithValue("@SetId", setId);
                cmd.Parameters.AddWithValue("@Time", point.Time.UtcTicks);
                cmd.Parameters.AddWithValue("@DepthCM", point.Depth_cm);
                cmd.ExecuteNonQuery();
            }
        }
    }
}

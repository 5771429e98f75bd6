using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;

/// <summary>
/// Stores polylines: a PolyLines row with its creation time, and the points in PolyLinePoints in
/// line order.
/// </summary>
public static class PolyLineStore
{
    /// <summary>
    /// Returns the new ids and creation times, in input order.
    /// </summary>
    public static Tuple<List<long>, List<long>> InsertPolyLines(SQLiteDatabase database, List<PolyLine> lines)
    {
        var ids = new List<long>();
        var times = new List<long>();
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            using (var lineCommand = new SQLiteCommand("INSERT INTO PolyLines (created) VALUES (@created)", connection))
            using (var pointCommand = new SQLiteCommand("INSERT INTO PolyLinePoints (polyLineId, latitude, longitude) VALUES (@line, @lat, @lon)", connection))
            {
                foreach (var line in lines)
                {
                    long created = DateTime.UtcNow.Ticks;
                    lineCommand.Parameters.AddWithValue("@created", created);
                    lineCommand.ExecuteNonQuery();
                    lineCommand.Parameters.Clear();
                    long id = connection.LastInsertRowId;
                    foreach (var point in line ?? Enumerable.Empty<Point>())
                    {
                        pointCommand.Parameters.AddWithValue("@line", id);
                        pointCommand.Parameters.AddWithValue("@lat", point.Latitude);
                        pointCommand.Parameters.AddWithValue("@lon", point.Longitude);
                        pointCommand.ExecuteNonQuery();
                        pointCommand.Parameters.Clear();
                    }
                    ids.Add(id);
                    times.Add(created);
                }
                transaction.Commit();
            }
        }
        return new Tuple<List<long>, List<long>>(ids, times);
    }

    /// <summary>
    /// Each found line as ((id, creation time), line), in id order; unknown ids are left out.
    /// </summary>
    public static List<Tuple<Tuple<long, long>, PolyLine>> LoadPolyLines(SQLiteDatabase database, List<long> ids)
    {
        var result = new List<Tuple<Tuple<long, long>, PolyLine>>();
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var lineCommand = new SQLiteCommand("SELECT id, created FROM PolyLines WHERE id = @id", connection))
            using (var pointCommand = new SQLiteCommand("SELECT latitude, longitude FROM PolyLinePoints WHERE polyLineId = @id ORDER BY id", connection))
            {
                foreach (var id in ids.Distinct().OrderBy(i => i))
                {
                    lineCommand.Parameters.AddWithValue("@id", id);
                    long? created = null;
                    using (var reader = lineCommand.ExecuteReader())
                        if (reader.Read())
                            created = reader.GetInt64(1);
                    lineCommand.Parameters.Clear();
                    if (created == null)
                        continue;

                    var points = new List<Point>();
                    pointCommand.Parameters.AddWithValue("@id", id);
                    using (var reader = pointCommand.ExecuteReader())
                        while (reader.Read())
                            points.Add(new Point(reader.GetDouble(0), reader.GetDouble(1)));
                    pointCommand.Parameters.Clear();
                    result.Add(new Tuple<Tuple<long, long>, PolyLine>(new Tuple<long, long>(id, created.Value), new PolyLine(points)));
                }
            }
        }
        return result;
    }
}

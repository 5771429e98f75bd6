using System;
using System.Collections.Generic;
using System.Data.SQLite;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;

/// <summary>
/// Stores the locations of point components: a point's id is a MapLayerComponentData id, which
/// also keys its attribute rows, and its location is a PointLocations row.
/// </summary>
public static class TrackLayerMapItem
{
    /// <summary>
    /// Returns the new point ids and location ids, in input order.
    /// </summary>
    public static Tuple<List<long>, List<long>> Write(SQLiteDatabase database, List<Point> points)
    {
        var ids = SqliteSeriesStore.InsertAndGetIds(database, points.Count);
        var locationIds = new List<long>();
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            using (var command = new SQLiteCommand("INSERT INTO PointLocations (componentId, latitude, longitude) VALUES (@id, @lat, @lon)", connection))
            {
                for (var i = 0; i < points.Count; i++)
                {
                    command.Parameters.AddWithValue("@id", ids[i]);
                    command.Parameters.AddWithValue("@lat", points[i].Latitude);
                    command.Parameters.AddWithValue("@lon", points[i].Longitude);
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    locationIds.Add(connection.LastInsertRowId);
                }
                transaction.Commit();
            }
        }
        return new Tuple<List<long>, List<long>>(ids, locationIds);
    }

    /// <summary>
    /// Each found point as ((id, location id), point), in the order of ids; unknown ids are left
    /// out.
    /// </summary>
    public static List<Tuple<Tuple<long, long>, Point>> Read(SQLiteDatabase database, List<long> ids)
    {
        var result = new List<Tuple<Tuple<long, long>, Point>>();
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("SELECT id, latitude, longitude FROM PointLocations WHERE componentId = @id", connection))
            {
                foreach (var id in ids)
                {
                    command.Parameters.AddWithValue("@id", id);
                    using (var reader = command.ExecuteReader())
                        if (reader.Read())
                            result.Add(new Tuple<Tuple<long, long>, Point>(new Tuple<long, long>(id, reader.GetInt64(0)), new Point(reader.GetDouble(1), reader.GetDouble(2))));
                    command.Parameters.Clear();
                }
            }
        }
        return result;
    }

    public static void Update(SQLiteDatabase database, long id, Point point)
    {
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("UPDATE PointLocations SET latitude = @lat, longitude = @lon WHERE componentId = @id", connection))
            {
                command.Parameters.AddWithValue("@lat", point.Latitude);
                command.Parameters.AddWithValue("@lon", point.Longitude);
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }
    }
}

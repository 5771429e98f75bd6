using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;
using LorroZo.Models;
using Views;

/// <summary>
/// Stores user maps: a UserMaps row, one UserMapGroups row per group with its line style, and one
/// UserMapPaths row per path or area, whose points are a polyline of PolyLineStore.
/// </summary>
internal sealed class MapRepository : RepositoryBase
{
    public MapRepository(SQLiteDatabase db)
        : base(db)
    {
    }

    public override long Insert(NamedRecord record)
    {
        var map = record as UserMap;
        long mapId;
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("INSERT INTO UserMaps (Name) VALUES (@name)", connection))
            {
                command.Parameters.AddWithValue("@name", map.Name);
                command.ExecuteNonQuery();
            }
            mapId = connection.LastInsertRowId;

            foreach (var group in map.Groups)
            {
                InsertGroup(connection, mapId, group);
            }
        }
        return mapId;
    }

    /// <summary>
    /// Stores the map's groups as they are now in place of those stored before, with their paths.
    /// </summary>
    public void UpdateGroups(UserMap map)
    {
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand(DeleteGroupsSql, connection))
            {
                command.Parameters.AddWithValue("@id", map.Id);
                command.ExecuteNonQuery();
            }
            foreach (var group in map.Groups)
            {
                InsertGroup(connection, map.Id, group);
            }
        }
    }

    public void UpdateName(UserMap map)
    {
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("UPDATE UserMaps SET Name = @name WHERE Id = @id", connection))
            {
                command.Parameters.AddWithValue("@name", map.Name);
                command.Parameters.AddWithValue("@id", map.Id);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Removes a map's groups, paths and the paths' polylines; the map's row stays.
    /// </summary>
    private const string DeleteGroupsSql =
        "DELETE FROM PolyLinePoints WHERE polyLineId IN (SELECT PolyLineId FROM UserMapPaths WHERE GroupId IN (SELECT Id FROM UserMapGroups WHERE UserMapId = @id)); " +
        "DELETE FROM PolyLines WHERE id IN (SELECT PolyLineId FROM UserMapPaths WHERE GroupId IN (SELECT Id FROM UserMapGroups WHERE UserMapId = @id)); " +
        "DELETE FROM UserMapPaths WHERE GroupId IN (SELECT Id FROM UserMapGroups WHERE UserMapId = @id); " +
        "DELETE FROM UserMapGroups WHERE UserMapId = @id; ";

    private void InsertGroup(SQLiteConnection connection, long mapId, MapPath group)
    {
        var style = group.AT5Style ?? new LineStyle2();
        using (var command = new SQLiteCommand("INSERT INTO UserMapGroups (UserMapId, Name, PathType, DrawOrder, IsArea, " +
            "LineWidth, LineOpacity, FillOpacity, DashLength, MarkerSize) VALUES (@map, @name, @type, @order, @area, " +
            "@width, @lineOpacity, @fillOpacity, @dash, @marker)", connection))
        {
            command.Parameters.AddWithValue("@map", mapId);
            command.Parameters.AddWithValue("@name", group.Name);
            command.Parameters.AddWithValue("@type", (int)group.Type);
            command.Parameters.AddWithValue("@order", group.Order);
            command.Parameters.AddWithValue("@area", group is SurveyTrack);
            command.Parameters.AddWithValue("@width", (object)style.LineWidth ?? DBNull.Value);
            command.Parameters.AddWithValue("@lineOpacity", (object)style.LineOpacity ?? DBNull.Value);
            command.Parameters.AddWithValue("@fillOpacity", (object)style.FillOpacity ?? DBNull.Value);
            command.Parameters.AddWithValue("@dash", (object)style.DashLength ?? DBNull.Value);
            command.Parameters.AddWithValue("@marker", (object)style.MarkerSize ?? DBNull.Value);
            command.ExecuteNonQuery();
        }
        long groupId = connection.LastInsertRowId;
        group.Id = groupId;

        // A path of a plain group is its own outline, with its depth as both depths.
        var areas = group is SurveyTrack
            ? (group as SurveyTrack).Items.ToList()
            : (group as LayerGroup).Items.Select(p => AreaOf(p, p.Depth_cm, p.Depth_cm)).ToList();
        var lines = areas.Select(a => new PolyLine(a.GetOwner().Path.Select(c => new Point(c.GetLatitude(), c.GetLongitude())).ToList())).ToList();
        var lineIds = PolyLineStore.InsertPolyLines(Database, lines).Item1;
        for (int i = 0; i < areas.Count; i++)
        {
            using (var command = new SQLiteCommand("INSERT INTO UserMapPaths (GroupId, PolyLineId, PathType, DepthCM, SecondaryDepthCM) " +
                "VALUES (@group, @line, @type, @depth, @secondDepth)", connection))
            {
                command.Parameters.AddWithValue("@group", groupId);
                command.Parameters.AddWithValue("@line", lineIds[i]);
                command.Parameters.AddWithValue("@type", (int)areas[i].GetPathType());
                command.Parameters.AddWithValue("@depth", areas[i].Depth);
                command.Parameters.AddWithValue("@secondDepth", areas[i].GetSecondaryDepth());
                command.ExecuteNonQuery();
            }
        }
    }

    private static RoutePath AreaOf(GpsDepthPath outline, double depth, double secondaryDepth)
    {
        var area = new RoutePath();
        area.SetOwner(outline);
        area.SetPrimaryDepth(depth);
        area.SetSecondaryDepth(secondaryDepth);
        return area;
    }

    /// <summary>
    /// Null for an id with no map.
    /// </summary>
    public override NamedRecord Load(long id)
    {
        string name = null;
        var groups = new List<MapPath>();
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("SELECT Name FROM UserMaps WHERE Id = @id", connection))
            {
                command.Parameters.AddWithValue("@id", id);
                var value = command.ExecuteScalar();
                if (value == null)
                    return null;
                name = value as string;
            }

            var groupRows = ReadRows(connection, "SELECT Id, Name, PathType, DrawOrder, IsArea, LineWidth, LineOpacity, FillOpacity, " +
                "DashLength, MarkerSize FROM UserMapGroups WHERE UserMapId = @id ORDER BY Id", id);

            foreach (var row in groupRows)
            {
                groups.Add(LoadGroup(connection, row));
            }
        }
        return new UserMap(name, groups, id);
    }

    private MapPath LoadGroup(SQLiteConnection connection, object[] row)
    {
        long groupId = Convert.ToInt64(row[0]);
        var type = (GpsDepthPath.ePathType)Convert.ToInt32(row[2]);
        var style = new LineStyle2
        {
            LineWidth = NullableInt(row[5]),
            LineOpacity = NullableInt(row[6]),
            FillOpacity = NullableInt(row[7]),
            DashLength = NullableInt(row[8]),
            MarkerSize = NullableInt(row[9])
        };

        var rows = ReadRows(connection, "SELECT Id, PolyLineId, PathType, DepthCM, SecondaryDepthCM FROM UserMapPaths " +
            "WHERE GroupId = @id ORDER BY Id", groupId);

        var lines = PolyLineStore.LoadPolyLines(Database, rows.Select(r => Convert.ToInt64(r[1])).ToList())
            .ToDictionary(l => l.Item1.Item1, l => l.Item2);
        var areas = new List<RoutePath>();
        foreach (var pathRow in rows)
        {
            int order = 0;
            var points = lines[Convert.ToInt64(pathRow[1])].Select(p => new CoordinateRecord(p.Latitude, p.Longitude, order++));
            var outline = new GpsDepthPath(points, Convert.ToDouble(pathRow[3]), Convert.ToInt64(pathRow[0]))
            {
                PathType = (GpsDepthPath.ePathType)Convert.ToInt32(pathRow[2])
            };
            areas.Add(AreaOf(outline, Convert.ToDouble(pathRow[3]), Convert.ToDouble(pathRow[4])));
        }

        if (Convert.ToBoolean(row[4]))
            return new SurveyTrack(row[1] as string, type, Convert.ToInt32(row[3]), style, areas, groupId);
        return new LayerGroup(row[1] as string, type, Convert.ToInt32(row[3]), style, areas.Select(a => a.GetOwner()), groupId);
    }

    private static List<object[]> ReadRows(SQLiteConnection connection, string sql, long id)
    {
        var rows = new List<object[]>();
        using (var command = new SQLiteCommand(sql, connection))
        {
            command.Parameters.AddWithValue("@id", id);
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
        }
        return rows;
    }

    private static int? NullableInt(object value)
    {
        return value is DBNull ? (int?)null : Convert.ToInt32(value);
    }

    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> loaded)
    {
        var ids = new List<long>();
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("SELECT Id FROM UserMaps ORDER BY Id", connection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    ids.Add(reader.GetInt64(0));
        }
        return ids.Select(Load).ToList();
    }

    /// <summary>
    /// Removes the maps with their groups, paths and the paths' polylines.
    /// </summary>
    public override void Delete(IEnumerable<NamedRecord> records)
    {
        using (var connection = new SQLiteConnection(Database.dbConnection, true))
        {
            connection.Open();
            foreach (var record in records)
            {
                using (var command = new SQLiteCommand(DeleteGroupsSql + "DELETE FROM UserMaps WHERE Id = @id", connection))
                {
                    command.Parameters.AddWithValue("@id", record.Id);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using LorroZo.Database;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// Saves and loads the polyline components of map layers: the line goes to PolyLineStore, the
/// component row links its id to the line, and the style (and a contour's value) is kept as rows
/// under the component id.
/// </summary>
public static class PolyLineComponentStore
{
    private const string ContourValueKey = "ContourValue";

    /// <summary>
    /// Writes the components and sets their Id, in input order.
    /// </summary>
    public static void SaveComponents(SQLiteDatabase database, IEnumerable<PolyLineMapLayerComponent> components)
    {
        var list = components as IList<PolyLineMapLayerComponent> ?? components.ToList();
        var ids = SqliteSeriesStore.InsertAndGetIds(database, list.Count);
        var lineIds = PolyLineStore.InsertPolyLines(database, list.Select(c => c.PolyLine).ToList()).Item1;

        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            using (var command = new SQLiteCommand("INSERT INTO PolyLineComponents (id, polyLineId) VALUES (@id, @line)", connection))
            {
                for (var i = 0; i < list.Count; i++)
                {
                    list[i].Id = ids[i];
                    command.Parameters.AddWithValue("@id", ids[i]);
                    command.Parameters.AddWithValue("@line", lineIds[i]);
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
                transaction.Commit();
            }
        }

        SqliteSeriesStore.InsertDetailRows(database,
            list.Select(c => new Tuple<long, IEnumerable<Tuple<string, string>>>(c.Id, DetailRows(c))).ToList());
    }

    private static List<Tuple<string, string>> DetailRows(PolyLineMapLayerComponent component)
    {
        var rows = component.Style?.ToPairs() ?? new List<Tuple<string, string>>();
        if (component is Contour contour)
            rows.Add(new Tuple<string, string>(ContourValueKey, contour.Value.ToString("R", CultureInfo.InvariantCulture)));
        return rows;
    }

    /// <summary>
    /// The components with these ids, in the order of ids; an id with no component row is left out.
    /// </summary>
    public static List<PolyLineMapLayerComponent> LoadComponents(SQLiteDatabase database, MapLayer.eProjectMapLayerType type, List<long> ids)
    {
        var lineIdById = new Dictionary<long, long>();
        using (var connection = new SQLiteConnection(database.dbConnection, true))
        {
            connection.Open();
            using (var command = new SQLiteCommand("SELECT polyLineId FROM PolyLineComponents WHERE id = @id", connection))
            {
                foreach (var id in ids)
                {
                    command.Parameters.AddWithValue("@id", id);
                    var lineId = command.ExecuteScalar();
                    command.Parameters.Clear();
                    if (lineId != null)
                        lineIdById[id] = (long)lineId;
                }
            }
        }

        var lines = PolyLineStore.LoadPolyLines(database, lineIdById.Values.ToList()).ToDictionary(l => l.Item1.Item1, l => l.Item2);
        var styles = SqliteSeriesStore.LoadSecondarySeries(database, lineIdById.Keys.ToList());

        return ids.Where(lineIdById.ContainsKey).Select(id =>
            CreateComponent(id, type, lines[lineIdById[id]], styles?.FirstOrDefault(s => s.Item1 == id)?.Item2)).ToList();
    }

    private static PolyLineMapLayerComponent CreateComponent(long id, MapLayer.eProjectMapLayerType type, LorroZo.Core.Geo.Geometry.PolyLine line, IEnumerable<Tuple<string, string>> style)
    {
        switch (type)
        {
            case MapLayer.eProjectMapLayerType.Shoreline:
            case MapLayer.eProjectMapLayerType.PolyLine:
                return new PolyLineMapLayerComponent(line, LineStyle2.FromPairs(style)) { Id = id };
            case MapLayer.eProjectMapLayerType.MajorContour:
            case MapLayer.eProjectMapLayerType.MinorContour:
                var value = style?.LastOrDefault(s => s.Item1 == ContourValueKey)?.Item2;
                return new Contour(line, LineStyle2.FromPairs(style), value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture)) { Id = id };
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}

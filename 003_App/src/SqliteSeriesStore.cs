/*
 * Stores and loads label/value rows per component in the MapLayerComponentData table.
 * InsertDetailRows writes string values through one reused parameterized command inside a single
 * transaction. The Replace methods first delete the rows whose component id and label match, then
 * insert the new ones. InsertAndGetIds adds empty rows and derives their ids from the last
 * inserted id. LoadSeries reads one value column, chosen by a type prefix, and groups the rows per
 * component id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using LorroZo.Database;

public sealed class SqliteSeriesStore
{
    public static void InsertDetailRows(SQLiteDatabase db,
        IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> values)
    {
        // The input is enumerated once into a list before the connection opens.
        var valuesList = values.ToList();
        using (var cnn = new SQLiteConnection(db.dbConnection, true))
        {
            cnn.Open();
            // Every insert belongs to this transaction and is committed only at the end. An
            // exception before Commit leaves none of them committed.
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                cmd.CommandText = @"INSERT INTO MapLayerComponentData
                                    (MapLayerComponentId, Label, StringData)
                                    VALUES(@MapLayerComponentId, @Label, @StringData)";
                // The three parameters are created once with placeholder values. Each row then
                // only overwrites their values before executing.
                cmd.Parameters.AddWithValue("@MapLayerComponentId", String.Empty);
                cmd.Parameters.AddWithValue("@Label", String.Empty);
                cmd.Parameters.AddWithValue("@StringData", String.Empty);
                foreach (var row in valuesList)
                {
                    // A component with no label/value pairs inserts nothing.
                    foreach (var value in row.Item2)
                    {
                        // The id is written as an invariant-culture string.
                        cmd.Parameters["@MapLayerComponentId"].Value = row.Item1.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@Label"].Value = value.Item1;
                        cmd.Parameters["@StringData"].Value = value.Item2;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            txn.Commit();
        }
    }

    public static List<long> InsertAndGetIds(SQLiteDatabase db, int count)
    {
        using (var cnn = new SQLiteConnection(db.dbConnection, true))
        {
            cnn.Open();
            var txn = cnn.BeginTransaction();
            using (var cmd = cnn.CreateCommand())
            {
                // Each execution inserts one row filled with the column defaults.
                cmd.CommandText = $"INSERT INTO MapLayerComponentData DEFAULT VALUES";
                for (int i = 0; i < count; i++)
                {
                    cmd.ExecuteNonQuery();
                }
            }
            txn.Commit();
        }
        // This relies on the new rows having consecutive ids that end at the last inserted one.
        // For example, a last id of 57 with count 3 gives 55, 56 and 57. A count of 0 returns an
        // empty list.
        var firstID = (long) db.LastInsertedID("MapLayerComponentData") - count + 1;
        var result = new List<long>();
        for (int i = 0; i < count; i++)
        {
            result.Add(i + firstID);
        }
        return result;
    }

    public static void ReplaceSeriesBatch(SQLiteDatabase db, IEnumerable<string> Columns,
        IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> values)
    {
        var watch = new System.Diagnostics.Stopwatch();
        watch.Start();
        // values is enumerated here for the ids and again inside InsertDetailRows.
        var ids = values.Select(n => n.Item1).ToList();
        // Every row with any listed id and any listed label is deleted, as a cross product, before
        // the new rows are inserted. The delete and the insert are separate calls.
        DeleteRowRange(db, ids, Columns);
        watch.Reset();
        watch.Start();
        InsertDetailRows(db, values);
    }

    public static void ReplaceSeries(SQLiteDatabase db, long iD, IEnumerable<string> Columns,
        IEnumerable<Tuple<string, string>> values)
    {
        var watch = new System.Diagnostics.Stopwatch();
        watch.Start();
        DeleteRows(db, iD, Columns);
        watch.Reset();
        watch.Start();
        // The single series is wrapped as a one-element batch so that it goes through the same
        // insert path.
        InsertDetailRows(db,
            new List<Tuple<long, IEnumerable<Tuple<string, string>>>>() {new Tuple<long, IEnumerable<Tuple<string, string>>>(iD, values)});
    }

    private static void DeleteRows(SQLiteDatabase db, long ID, IEnumerable<string> Columns)
    {
        // Labels are quoted by QuoteLabel. The id is formatted invariantly, so it always reads as
        // a plain integer.
        var queryString = 
            $"DELETE FROM MapLayerComponentData WHERE MapLayerComponentId = {ID.ToString(CultureInfo.InvariantCulture)} AND Label IN (" +
            $"{String.Join(", ", Columns.Select(QuoteLabel)).TrimEnd(new char[] {','})}" +
            $");";
        db.ExecuteNonQuery(queryString, false);
    }

    private static void DeleteRowRange(SQLiteDatabase db, IEnumerable<long> IDRange, IEnumerable<string> Columns)
    {
        // The component ids form the first IN list and the quoted labels the second. Both are
        // joined with commas.
        var queryString =
            $"DELETE FROM MapLayerComponentData WHERE MapLayerComponentId IN (" +
            $"{String.Join(",", IDRange.Select(id => id.ToString(CultureInfo.InvariantCulture))).TrimEnd(new char[] { ',' })}" +
            $") AND Label IN (" +
            $"{String.Join(",", Columns.Select(c => QuoteLabel(c))).TrimEnd(new char[] { ',' })}" +
            $");";
        db.ExecuteNonQuery(queryString, false);
    }

    private static string QuoteLabel(string label)
    {
        // A null label becomes an empty quoted string, and each single quote is doubled. For
        // example, a'b becomes 'a''b'.
        return "'" + (label ?? String.Empty).Replace("'", "''") + "'";
    }

    public static IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> LoadPrimarySeries(SQLiteDatabase db,
        IEnumerable<long> IDs)
    {
        // An empty prefix selects the Data column. The other wrappers select StringData,
        // DoubleData and ByteData.
        return LoadSeries(db, IDs, "");
    }

    public static IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> LoadSecondarySeries(SQLiteDatabase db,
        IEnumerable<long> IDs)
    {
        return LoadSeries(db, IDs, "String");
    }

    public static IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> LoadTertiarySeries(SQLiteDatabase db,
        IEnumerable<long> IDs)
    {
        return LoadSeries(db, IDs, "Double");
    }

    public static IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> LoadQuaternarySeries(SQLiteDatabase db,
        IEnumerable<long> IDs)
    {
        return LoadSeries(db, IDs, "Byte");
    }

    public static IEnumerable<Tuple<long, IEnumerable<Tuple<string, string>>>> LoadSeries(
        SQLiteDatabase db, IEnumerable<long> IDs, string type)
    {
        // The type prefix is placed directly into the column name. The ORDER BY keeps each
        // component's rows together and in insertion order, which the grouping below depends on.
        var queryString =
            $@"SELECT MapLayerComponentId, Label, {type}Data FROM MapLayerComponentData
              WHERE MapLayerComponentId IN ({String.Join(",", IDs.Select(n => n.ToString(CultureInfo.InvariantCulture))).TrimEnd(new char[] { ',' })})
              ORDER BY MapLayerComponentId, Id";
        using (var cnn = new SQLiteConnection(db.dbConnection, true))
        {
            cnn.Open();
            using (var cmd = new SQLiteCommand(queryString, cnn))
            {
                using (var rdr = cmd.ExecuteReader())
                {
                    var result = new List<Tuple<long, IEnumerable<Tuple<string, string>>>>();
                    List<Tuple<string, string>> values = null;
                    // The value -1 makes the first row start a group. If the first row's id is
                    // itself -1, values stays null and that row is skipped by the null-conditional
                    // Add.
                    long currentID = -1;
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);
                        var label = rdr.GetString(1);
                        var res = rdr.GetValue(2);
                        var result2 = string.Empty;
                        try
                        {
                            // A REAL value is written in invariant form. If the value cannot be
                            // read as a string, the exception is written to the console and the
                            // value is stored as an empty string.
                            result2 = res is double ? Convert.ToString(res, CultureInfo.InvariantCulture) : rdr.GetString(2);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }

                        // Rows come ordered by id, so a new group starts whenever the id differs
                        // from the previous row's id.
                        if (id != currentID)
                        {
                            values = new List<Tuple<string, string>>();
                            currentID = id;
                            result.Add(new Tuple<long, IEnumerable<Tuple<string, string>>>(currentID, values));
                        }
                        // Each row is added to the current group in reading order.
                        values?.Add(new Tuple<string, string>(label, result2));
                    }
                    // The groups come out in ascending component id. An id that has no rows does
                    // not appear in the result.
                    return result;
                }
            }
        }
    }

}

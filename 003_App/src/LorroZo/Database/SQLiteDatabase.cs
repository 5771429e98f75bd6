using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace LorroZo.Database
{
    /// <summary>
    /// One workspace file. Every call opens its own connection from dbConnection, so repositories
    /// may also open connections of their own with new SQLiteConnection(dbConnection, true).
    /// </summary>
    public sealed class SQLiteDatabase
    {
        public readonly string dbConnection;

        public SQLiteDatabase(string inputFile)
        {
            dbConnection = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", inputFile);
        }

        /// <summary>
        /// Doubles the single quotes, so the text can stand inside a quoted SQL literal.
        /// </summary>
        public static string InQuotes(string text)
        {
            return text?.Replace("'", "''");
        }

        public DataTable GetDataTable(string sql)
        {
            var table = new DataTable();
            using (var connection = new SQLiteConnection(dbConnection, true))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
            }
            return table;
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, false);
        }

        /// <summary>
        /// Runs one or more statements; with inTransaction they are committed together.
        /// </summary>
        public int ExecuteNonQuery(string sql, bool inTransaction)
        {
            using (var connection = new SQLiteConnection(dbConnection, true))
            {
                connection.Open();
                using (var transaction = inTransaction ? connection.BeginTransaction() : null)
                using (var command = new SQLiteCommand(sql, connection, transaction))
                {
                    var rows = command.ExecuteNonQuery();
                    transaction?.Commit();
                    return rows;
                }
            }
        }

        /// <summary>
        /// The highest row id of the table, or -1 when it holds no rows.
        /// </summary>
        public long LastInsertedID(string tableName)
        {
            using (var connection = new SQLiteConnection(dbConnection, true))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT MAX(rowid) FROM " + tableName, connection))
                {
                    var value = command.ExecuteScalar();
                    return value == null || value is DBNull ? -1 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
            }
        }

        public void Insert(string tableName, Dictionary<string, string> data)
        {
            var names = data.Keys.ToList();
            var sql = "INSERT INTO " + tableName + " (" + string.Join(", ", names) + ") VALUES (" +
                      string.Join(", ", names.Select((_, i) => "@p" + i.ToString(CultureInfo.InvariantCulture))) + ")";
            Execute(sql, names.Select(n => data[n]).ToList());
        }

        /// <summary>
        /// The where text is given SQL; the new values are bound as parameters.
        /// </summary>
        public void Update(string tableName, Dictionary<string, string> data, string where)
        {
            var names = data.Keys.ToList();
            var sql = "UPDATE " + tableName + " SET " +
                      string.Join(", ", names.Select((n, i) => n + " = @p" + i.ToString(CultureInfo.InvariantCulture))) +
                      " WHERE " + where;
            Execute(sql, names.Select(n => data[n]).ToList());
        }

        private void Execute(string sql, List<string> values)
        {
            using (var connection = new SQLiteConnection(dbConnection, true))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    for (var i = 0; i < values.Count; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), values[i]);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}

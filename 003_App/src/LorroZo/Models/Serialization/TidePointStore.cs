using System;
using System.Collections.Generic;
using System.Data.SQLite;
using LorroZo.Database;

namespace LorroZo.Models.Serialization
{
    /// <summary>
    /// A track's own tide points: each track has one set of them, made when the track is stored,
    /// its points kept with their UTC ticks and offset in cm.
    /// </summary>
    public sealed class TidePointStore
    {
        public TidePointStore(SQLiteDatabase database) { }

        /// <summary>
        /// Makes a new, empty set of tide points and returns its id.
        /// </summary>
        public static long CreateSet(SQLiteDatabase database)
        {
            using (var cnn = new SQLiteConnection(database.dbConnection, true))
            {
                cnn.Open();
                using (var cmd = new SQLiteCommand("INSERT INTO UserTidePointSets DEFAULT VALUES", cnn))
                {
                    cmd.ExecuteNonQuery();
                }
                return cnn.LastInsertRowId;
            }
        }

        /// <summary>
        /// The points of one set in time order, read on the caller's open connection.
        /// </summary>
        public List<TideOffsetPoint> ReadPoints(long setId, SQLiteConnection cnn)
        {
            var points = new List<TideOffsetPoint>();
            using (var cmd = new SQLiteCommand("SELECT TimeUtcTicks, DepthCM FROM UserTidePoints WHERE SetId = @Id ORDER BY TimeUtcTicks", cnn))
            {
                cmd.Parameters.AddWithValue("@Id", setId);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        points.Add(new TideOffsetPoint { Time = new DateTimeOffset(reader.GetInt64(0), TimeSpan.Zero), Depth_cm = reader.GetDouble(1) });
                }
            }
            return points;
        }
    }
}

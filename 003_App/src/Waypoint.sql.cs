/*
 * Stores waypoint collections, their waypoints, and the waypoints' notes and images in SQLite
 * tables, and reads them back into model objects. Insert writes the collection row and hands its
 * new id to InsertWaypointRows, which adds all waypoint rows in one transaction and then adds note
 * and image rows one at a time. LoadAll reads every collection id and loads each one on the thread
 * pool through Load, which rebuilds the collection and fills it via ReadWaypoints. The other
 * methods insert, update or delete single rows. SaveWaypointRows and InsertWaypoint point existing
 * note and image rows at a waypoint's new id, while InsertWaypointRows and
 * InsertWaypointWithChildren create new child rows. Timestamps are stored as text with a UTC
 * offset and read back with DateTimeOffset.Parse.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using LorroZo.Database;
using LorroZo.Models;
using Views;

/// <summary>
/// Repository for the waypoint_waypoint_* tables: one table for collections and one each for
/// waypoints, notes and images, linked by waypointcollection_ID and waypoint_id.
/// </summary>
internal sealed class WaypointCollectionRepository : RepositoryBase
{
    public WaypointCollectionRepository(SQLiteDatabase database)
        : base(database)
    {
    }

    /// <summary>
    /// The record must be a WaypointCollection. The as-cast yields null for any other type, and the
    /// first property access then throws.
    /// </summary>
    public override long Insert(NamedRecord record)
    {
        var waypointCollection = record as LorroZo.Models.WaypointCollection;

        Dictionary<String, String> map = new Dictionary<String, String>();
        map["name"] = TextEscaper.Sanitize(waypointCollection.Name);
        map["original_filename"] = TextEscaper.Sanitize(waypointCollection.OriginalFilename);
        // The colour id is formatted with the invariant culture so the stored text never depends
        // on the machine's locale.
        map["colour_ID"] = waypointCollection.ColourID.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // The zone is stored by its system id, which Load later passes to
        // TimeZoneInfo.FindSystemTimeZoneById.
        map["timezone"] = waypointCollection.TimeZone.Id;

        Database.Insert("waypoint_waypoint_collections", map);
        // The collection's id is read back right after its insert so the waypoint rows can
        // reference it.
        long id = Database.LastInsertedID("waypoint_waypoint_collections");

        InsertWaypointRows(waypointCollection.Waypoints, id);

        return id;
    }

    /// <summary>
    /// Waypoint ids are not read back row by row. They are taken to be consecutive numbers
    /// following the last id the table reported before the batch. For example, if that value is 41
    /// and three waypoints are written, they get 42, 43 and 44 in enumeration order.
    /// </summary>
    public void InsertWaypointRows(IEnumerable<LorroZo.Models.Waypoint> waypoints, long collectionId)
    {
        // Math.Max floors the starting value at 0, so the first waypoint gets at least id 1.
        long id = Math.Max(0, Database.LastInsertedID("waypoint_waypoint_waypoints"));

        // A separate connection is opened from Database.dbConnection so the batch can run inside
        // its own transaction.
        using (SQLiteConnection conn = new SQLiteConnection(Database.dbConnection, true))
        {
            conn.Open();

            using (var cmd = conn.CreateCommand())
            using (var transaction = conn.BeginTransaction())
            {
                // All values are bound as parameters, so names go in as data and are not pasted
                // into the SQL text.
                cmd.CommandText =
                    "INSERT INTO waypoint_waypoint_waypoints (waypointcollection_ID, name, latitude, longitude, depth_cm, timestamp,type,original_name,original_number, original_type) VALUES (@p1, @p2, @p3, @p4, @p5, @p6,@p7,@p8,@p9,@p10);";

                // Add all parameters before the loop to reuse with different values every loop.
                cmd.Parameters.AddWithValue("@p1", String.Empty);
                cmd.Parameters.AddWithValue("@p2", String.Empty);
                cmd.Parameters.AddWithValue("@p3", String.Empty);
                cmd.Parameters.AddWithValue("@p4", String.Empty);
                cmd.Parameters.AddWithValue("@p5", String.Empty);
                cmd.Parameters.AddWithValue("@p6", String.Empty);
                cmd.Parameters.AddWithValue("@p7", String.Empty);
                cmd.Parameters.AddWithValue("@p8", String.Empty);
                cmd.Parameters.AddWithValue("@p9", String.Empty);
                cmd.Parameters.AddWithValue("@p10", String.Empty);

                // The one prepared command runs once per waypoint. If any ExecuteNonQuery throws,
                // the transaction is disposed without Commit, and none of the batch's rows are
                // kept.
                foreach (LorroZo.Models.Waypoint waypoint in waypoints)
                {
                    cmd.Parameters["@p1"].Value = collectionId.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p2"].Value = TextEscaper.Sanitize(waypoint.Name);
                    // Latitude, longitude and depth use the invariant culture, so the decimal
                    // separator is always a dot whatever the user's locale.
                    cmd.Parameters["@p3"].Value = waypoint.Latitude.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p4"].Value = waypoint.Longitude.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p5"].Value = waypoint.Depth_cm.ToString(CultureInfo.InvariantCulture);
                    // The format is year-month-day hours:minutes:seconds.milliseconds plus an
                    // offset such as +02:00. ReadWaypoints parses this text back with
                    // DateTimeOffset.Parse.
                    cmd.Parameters["@p6"].Value = waypoint.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
                    // The symbol and origin-type enums are stored by name, because ReadWaypoints
                    // turns them back with Enum.Parse.
                    cmd.Parameters["@p7"].Value = waypoint.WaypointSymbol.LorrozoSymbol.ToString();
                    cmd.Parameters["@p8"].Value = TextEscaper.Sanitize(waypoint.WaypointSymbol.OriginalName);
                    cmd.Parameters["@p9"].Value = waypoint.WaypointSymbol.OriginalNumber.ToString();
                    cmd.Parameters["@p10"].Value = waypoint.WaypointSymbol.OriginalType.ToString();
                    cmd.ExecuteNonQuery();
                }

                transaction.Commit();
            }
        }

        // The waypoints are enumerated a second time, in the same order as the insert loop, so
        // each one receives the id counted for its row.
        foreach (LorroZo.Models.Waypoint waypoint in waypoints)
        {
            // Each waypoint's id must be set before its children are inserted, because InsertNote
            // and InsertImage write waypoint.Id into waypoint_id.
            waypoint.Id = ++id;

            foreach (SonarNote waypointNote in waypoint.Notes)
            {
                // Notes are inserted outside the transaction, each as its own statement, and each
                // note takes the id that InsertNote returns.
                waypointNote.Id = InsertNote(waypoint, waypointNote);
            }

            foreach (PhotoItem image in waypoint.Images)
            {
                // Besides adding the row, InsertImage writes the image file to the workspace
                // images folder.
                image.Id = InsertImage(waypoint, image);
            }
        }

    }

    /// <summary>
    /// The result has one entry per collection that loaded without error. A collection whose Load
    /// throws is reported in a message box and left out of the list. Because a ConcurrentBag is
    /// used, the list order does not follow the ids.
    /// </summary>
    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> optionalData = null)
    {
        string message = "Reading database entries...";
        // A progress of 0 is reported before any work is queued, even when there are no
        // collections.
        if (ProgressChanged != null)
            ProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs(0, message));

        ConcurrentBag<NamedRecord> objects = new ConcurrentBag<NamedRecord>();

        // Only the ids are read here; each worker thread fetches its full row through Load.
        DataTable idList = Database.GetDataTable("SELECT Id FROM waypoint_waypoint_collections ORDER BY Id ASC");

        // progressTotal starts at the row count and serves as a countdown. progress counts up for
        // the percentage.
        int progressTotal = idList.Rows.Count;
        int progress = 0;

        // With no rows, no work item would ever set the event, so the wait is skipped and an empty
        // list is returned.
        if (progressTotal > 0)
        {
            // The event is set by whichever work item brings the countdown to zero, and the
            // calling thread waits on it.
            var dataCountdownEvent = new ManualResetEvent(false);
            try
            {
                foreach (DataRow row in idList.Rows)
                {
                    // Each work item loads the row captured in its own loop iteration, so
                    // collections load in parallel on thread-pool threads.
                    ThreadPool.QueueUserWorkItem(Id =>
                    {
                        try
                        {
                            objects.Add(Load((long)row["Id"]));
                        }
                        catch (Exception ex)
                        {
                            // The message box is shown from a thread-pool thread, and the loop
                            // carries on with the remaining collections.
                            MessageBox.Show(ex.Message);
                        }
                        finally
                        {
                            // The counter only advances while a handler is attached, and the event
                            // is raised from worker threads. Handlers that touch UI must switch to
                            // the UI thread themselves.
                            if (ProgressChanged != null)
                            {
                                Interlocked.Increment(ref progress);
                                // The percentage is completed items times 100 divided by the
                                // total. For example, with 4 collections, the second one to finish
                                // reports 2 * 100 / 4 = 50.
                                ProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs((int)(((progress * 100)) / (double)idList.Rows.Count), message));
                            }

                            // The decrement runs in finally, so a failed load still counts toward
                            // completion and the wait cannot hang on an exception.
                            if (Interlocked.Decrement(ref progressTotal) == 0)
                                dataCountdownEvent.Set();
                        }
                    });
                }
                // This blocks the caller until every queued load has finished.
                dataCountdownEvent.WaitOne();
            }
            finally
            {
                // The event is disposed only after WaitOne returns, when no work item will call
                // Set again.
                dataCountdownEvent?.Dispose();
            }
        }
        
        return objects.ToList();
    }

    /// <summary>
    /// Throws if the id does not match exactly one row. It also throws if the stored timezone id is
    /// unknown to the system.
    /// </summary>
    public override NamedRecord Load(long id)
    {
        System.Data.DataTable data = Database.GetDataTable(
            $"SELECT * FROM waypoint_waypoint_collections WHERE Id = '{id}'");

        // Should only be one result as it is a unique ID
        if (data.Rows.Count != 1)
            throw new Exception($"More or less than 1 result (Count: {data.Rows.Count}) for waypoint collection ID {id}.");

        // The collection is built with the requested id; its other fields come from the single
        // row.
        LorroZo.Models.WaypointCollection waypointCollection = new LorroZo.Models.WaypointCollection(id)
        {
            Name = data.Rows[0]["name"] as String,
            OriginalFilename = data.Rows[0]["original_filename"] as String,
            ColourID = (int)(Int64)data.Rows[0]["colour_ID"],
            TimeZone = TimeZoneInfo.FindSystemTimeZoneById(data.Rows[0]["timezone"] as String)
        };

        // Waypoints are read with their notes and image stubs already attached, then added to the
        // collection in one call.
        waypointCollection.AddWaypoints(ReadWaypoints(waypointCollection));

        return waypointCollection;
    }

    public override void Delete(IEnumerable<NamedRecord> collections)
    {
        // Each item must be a WaypointCollection; its in-memory Waypoints list decides which
        // waypoint rows are removed.
        foreach (NamedRecord collection in collections)
        {
            // The collection's waypoint rows go with it; their note and image rows stay, as they do
            // when a waypoint is deleted.
            DeleteWaypoints((collection as LorroZo.Models.WaypointCollection).Waypoints.ToList());
            // The collection row is removed after its waypoint rows.
            Database.ExecuteNonQuery($@"DELETE FROM waypoint_waypoint_collections WHERE Id = ""{(collection as LorroZo.Models.WaypointCollection).Id}""", false);
        }
    }

    /// <summary>
    /// Columns are read by position, so this depends on the table's column order: Id, name,
    /// latitude, longitude, depth_cm, timestamp, type, original_name, original_number,
    /// original_type.
    /// </summary>
    private List<LorroZo.Models.Waypoint> ReadWaypoints(LorroZo.Models.WaypointCollection waypointCollection)
    {
        List<LorroZo.Models.Waypoint> waypointList = new List<LorroZo.Models.Waypoint>();

        using (SQLiteConnection conn = new SQLiteConnection(Database.dbConnection, true))
        {
            conn.Open();

            // A single connection serves the outer waypoint query and the per-waypoint note and
            // image queries, which run while the outer reader is still open.
            using (var cmd = new SQLiteCommand(
                $"SELECT * FROM [waypoint_waypoint_waypoints] WHERE waypointcollection_ID = '{waypointCollection.Id.ToString(CultureInfo.InvariantCulture)}'",
                conn))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 0 is the row id. It is also used to look up this waypoint's notes
                        // and images.
                        long id = reader.GetInt64(0);

                        LorroZo.Models.Waypoint waypoint = new LorroZo.Models.Waypoint(id, waypointCollection)
                        {
                            Name = reader.GetString(1),
                            Latitude = reader.GetDouble(2),
                            Longitude = reader.GetDouble(3),
                            Depth_cm = reader.GetDouble(4),
                            Time = DateTimeOffset.Parse(reader.GetString(5)),
                            WaypointSymbol = new WaypointSymbol()
                            {
                                LorrozoSymbol =
                                    (WaypointSymbol.eWaypointSymbolId)Enum.Parse(
                                        typeof(WaypointSymbol.eWaypointSymbolId), reader.GetString(6)),
                                OriginalName = reader.GetString(7),
                                OriginalNumber = reader.GetInt32(8),
                                OriginalType = (eGPSOriginType)Enum.Parse(typeof(eGPSOriginType), reader.GetString(9))
                            }
                        };

                        // Notes are read with columns 0 to 2 taken as Id, timestamp and note text.
                        using (var innerCommand = new SQLiteCommand(
                            $"SELECT * FROM [waypoint_waypoint_notes] WHERE waypoint_id = '{id.ToString(CultureInfo.InvariantCulture)}'",
                            conn))
                        {
                            using (var innerCmdReader = innerCommand.ExecuteReader())
                            {
                                while (innerCmdReader.Read())
                                {
                                    SonarNote note = new SonarNote()
                                    {
                                        Id = innerCmdReader.GetInt64(0),
                                        Time = DateTimeOffset.Parse(innerCmdReader.GetString(1)),
                                        Note = innerCmdReader.GetString(2)
                                    };
                                    // Notes are attached in the order the query returns them.
                                    waypoint.Notes.Add(note);
                                }
                            }
                        }

                        using (var innerCommand = new SQLiteCommand(
                            $"SELECT * FROM [waypoint_waypoint_images] WHERE waypoint_id = '{id.ToString(CultureInfo.InvariantCulture)}'",
                            conn))
                        {
                            using (var innerCmdReader = innerCommand.ExecuteReader())
                            {
                                // Each image row yields a PhotoItem with no image content, only an
                                // Id and a Time.
                                while (innerCmdReader.Read())
                                {
                                    // Only the id and time are loaded. The image content lives in
                                    // the workspace images folder as Layer_<Id>.jpg, written by
                                    // InsertImage.
                                    PhotoItem image =
                                        new PhotoItem(null)
                                        {
                                            Id = innerCmdReader.GetInt64(0),
                                            Time = DateTimeOffset.Parse(innerCmdReader.GetString(1))
                                        };
                                    waypoint.Images.Add(image);
                                }
                            }
                        }

                        // A waypoint is added to the list only after its notes and images have
                        // been attached.
                        waypointList.Add(waypoint);
                    }
                }
            }
        }

        return waypointList;
    }

    // UPDATE

    public void UpdateCollection(LorroZo.Models.WaypointCollection waypoints)
    {
        // Only the name and colour are written. The filename and timezone are left alone, and
        // UpdateTimeZone writes the timezone separately.
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["name"] = TextEscaper.Sanitize(waypoints.Name);
        map["colour_ID"] = waypoints.ColourID.ToString();

        Database.Update("waypoint_waypoint_collections", map, $"Id = '{waypoints.Id}'");
    }

    public void UpdateTimeZone(LorroZo.Models.WaypointCollection waypoints)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        // The timezone id goes through TextEscaper.Sanitize before it is stored. Load looks the
        // stored text up as a system zone id.
        map["timezone"] = TextEscaper.Sanitize(waypoints.TimeZone.Id);

        Database.Update("waypoint_waypoint_collections", map, $"Id = '{waypoints.Id}'");
    }

    /// <summary>
    /// Only the waypoint rows are deleted; their note and image rows stay in their tables.
    /// </summary>
    public void DeleteWaypoints(List<LorroZo.Models.Waypoint> waypoints)
    {
        // An empty list would otherwise produce "IN ()", so nothing is sent in that case.
        if (waypoints.Count == 0) return; // don't send delete command if there is no waypoints to delete
        // The ids are joined with commas. For example, waypoints 5, 7 and 9 give "WHERE Id IN
        // (5,7,9)".
        Database.ExecuteNonQuery(
            $"DELETE FROM waypoint_waypoint_waypoints WHERE Id IN ({string.Join(",", waypoints.Select(x => x.Id.ToString(CultureInfo.InvariantCulture))).TrimEnd(',')})", false);
    }

    /// <summary>
    /// Deletes the single waypoint row by its id. Its notes and images are not touched.
    /// </summary>
    public void DeleteWaypoint(LorroZo.Models.WaypointCollection waypointCollection, LorroZo.Models.Waypoint waypoint)
    {
        Database.ExecuteNonQuery(
            $@"DELETE FROM waypoint_waypoint_waypoints WHERE Id = ""{waypoint.Id}""", false);
    }

    /// <summary>
    /// Writes the waypoint rows the same way InsertWaypointRows does, with the same consecutive-id
    /// counting. Instead of creating child rows, it points the note and image rows that already
    /// exist at the waypoints' new ids.
    /// </summary>
    public void SaveWaypointRows(IEnumerable<LorroZo.Models.Waypoint> waypoints, long collectionId)
    {
        long id = Math.Max(0, Database.LastInsertedID("waypoint_waypoint_waypoints"));

        using (SQLiteConnection conn = new SQLiteConnection(Database.dbConnection, true))
        {
            conn.Open();

            using (var cmd = conn.CreateCommand())
            using (var transaction = conn.BeginTransaction())
            {
                cmd.CommandText =
                    "INSERT INTO waypoint_waypoint_waypoints (waypointcollection_ID, name, latitude, longitude, depth_cm, timestamp,type,original_name,original_number, original_type) VALUES (@p1, @p2, @p3, @p4, @p5, @p6,@p7,@p8,@p9,@p10);";

                // Add all parameters before the loop to reuse with different values every loop.
                cmd.Parameters.AddWithValue("@p1", String.Empty);
                cmd.Parameters.AddWithValue("@p2", String.Empty);
                cmd.Parameters.AddWithValue("@p3", String.Empty);
                cmd.Parameters.AddWithValue("@p4", String.Empty);
                cmd.Parameters.AddWithValue("@p5", String.Empty);
                cmd.Parameters.AddWithValue("@p6", String.Empty);
                cmd.Parameters.AddWithValue("@p7", String.Empty);
                cmd.Parameters.AddWithValue("@p8", String.Empty);
                cmd.Parameters.AddWithValue("@p9", String.Empty);
                cmd.Parameters.AddWithValue("@p10", String.Empty);

                foreach (var waypoint in waypoints)
                {
                    cmd.Parameters["@p1"].Value = collectionId.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p2"].Value = TextEscaper.Sanitize(waypoint.Name);
                    cmd.Parameters["@p3"].Value = waypoint.Latitude.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p4"].Value = waypoint.Longitude.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p5"].Value = waypoint.Depth_cm.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@p6"].Value = waypoint.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
                    cmd.Parameters["@p7"].Value = waypoint.WaypointSymbol.LorrozoSymbol.ToString();
                    cmd.Parameters["@p8"].Value = TextEscaper.Sanitize(waypoint.WaypointSymbol.OriginalName);
                    cmd.Parameters["@p9"].Value = waypoint.WaypointSymbol.OriginalNumber.ToString();
                    cmd.Parameters["@p10"].Value = waypoint.WaypointSymbol.OriginalType.ToString();
                    cmd.ExecuteNonQuery();
                }

                transaction.Commit();
            }
        }

        // The re-linking happens after the commit, one Database.Update per child. Each update is
        // matched by the child's stored Id.
        foreach (LorroZo.Models.Waypoint waypoint in waypoints)
        {
            // The same consecutive-id rule as in InsertWaypointRows applies, so the first waypoint
            // gets one more than the id read before the batch.
            waypoint.Id = ++id;

            foreach (var waypointNote in waypoint.Notes)
            {
                Dictionary<string, string> map = new Dictionary<string, string>();
                map["waypoint_id"] = waypoint.Id.ToString(CultureInfo.InvariantCulture);

                // Only waypoint_id changes; the note's text and timestamp are left as stored.
                Database.Update("waypoint_waypoint_notes", map, $"Id = '{waypointNote.Id}'");
            }

            foreach (PhotoItem image in waypoint.Images)
            {
                Dictionary<string, string> map = new Dictionary<string, string>();
                map["waypoint_id"] = waypoint.Id.ToString(CultureInfo.InvariantCulture);

                // Only the image row's waypoint_id is changed; the image file on disk is named by
                // the image's own id, so it stays where it is.
                Database.Update("waypoint_waypoint_images", map, $"Id = '{image.Id}'");
            }
        }
    }

    /// <summary>
    /// Inserts a single waypoint row and reads its id back directly, then moves any existing note
    /// and image rows to it. No new child rows are created.
    /// </summary>
    public void InsertWaypoint(LorroZo.Models.WaypointCollection waypointCollection, LorroZo.Models.Waypoint waypoint)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["waypointcollection_ID"] = waypointCollection.Id.ToString(CultureInfo.InvariantCulture);
        map["name"] = TextEscaper.Sanitize(waypoint.Name);
        map["latitude"] = waypoint.Latitude.ToString(CultureInfo.InvariantCulture);
        map["longitude"] = waypoint.Longitude.ToString(CultureInfo.InvariantCulture);
        map["depth_cm"] = waypoint.Depth_cm.ToString(CultureInfo.InvariantCulture);
        map["timestamp"] = waypoint.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        map["type"] = waypoint.WaypointSymbol.LorrozoSymbol.ToString();
        map["original_name"] = TextEscaper.Sanitize(waypoint.WaypointSymbol.OriginalName);
        // The original number is written with the invariant culture, as are all the numeric
        // columns.
        map["original_number"] = waypoint.WaypointSymbol.OriginalNumber.ToString(CultureInfo.InvariantCulture);
        map["original_type"] = waypoint.WaypointSymbol.OriginalType.ToString();

        Database.Insert("waypoint_waypoint_waypoints", map);
        // The id must be set before the loops below, because they write it into the children's
        // waypoint_id.
        waypoint.Id = Database.LastInsertedID("waypoint_waypoint_waypoints");

        foreach (var waypointNote in waypoint.Notes)
        {
            Dictionary<string, string> noteMap = new Dictionary<string, string>();
            noteMap["waypoint_id"] = waypoint.Id.ToString();

            // Each note row is matched by its stored Id, so the note must already have a row.
            Database.Update("waypoint_waypoint_notes", noteMap, $"Id = '{waypointNote.Id}'");
        }

        foreach (var image in waypoint.Images)
        {
            Dictionary<string, string> imageMap = new Dictionary<string, string>();
            imageMap["waypoint_id"] = waypoint.Id.ToString();

            // Each image row is matched by its stored Id, so the image must already have a row.
            Database.Update("waypoint_waypoint_images", imageMap, $"Id = '{image.Id}'");
        }
    }

    /// <summary>
    /// Saves the waypoint's fields to the database.
    /// </summary>
    /// <param name="waypoint"></param>
    public void UpdateWaypoint(LorroZo.Models.Waypoint waypoint)
    {
        // Every column is rewritten, including waypointcollection_ID taken from the waypoint's
        // current WaypointCollection. Setting that property before the call moves the row to the
        // other collection.
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["waypointcollection_ID"] = waypoint.WaypointCollection.Id.ToString();
        map["name"] = TextEscaper.Sanitize(waypoint.Name);

        map["latitude"] = waypoint.Latitude.ToString(CultureInfo.InvariantCulture);
        map["longitude"] = waypoint.Longitude.ToString(CultureInfo.InvariantCulture);

        map["depth_cm"] = waypoint.Depth_cm.ToString(CultureInfo.InvariantCulture);
        // The format matches the one used by the inserts, so DateTimeOffset.Parse in ReadWaypoints
        // can read the result.
        map["timestamp"] = waypoint.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        map["type"] = waypoint.WaypointSymbol.LorrozoSymbol.ToString();
        map["original_name"] = TextEscaper.Sanitize(waypoint.WaypointSymbol.OriginalName);
        map["original_number"] = waypoint.WaypointSymbol.OriginalNumber.ToString(CultureInfo.InvariantCulture);
        map["original_type"] = waypoint.WaypointSymbol.OriginalType.ToString();

        Database.Update("waypoint_waypoint_waypoints", map, $"Id = '{waypoint.Id.ToString(CultureInfo.InvariantCulture)}'");
    }

    /// <summary>
    /// Unlike InsertWaypoint, this inserts a new row for every note and image and stores the new
    /// ids on those objects.
    /// </summary>
    public long InsertWaypointWithChildren(LorroZo.Models.WaypointCollection waypointCollection,
        LorroZo.Models.Waypoint waypoint)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["waypointcollection_ID"] = waypointCollection.Id.ToString(CultureInfo.InvariantCulture);
        map["name"] = TextEscaper.Sanitize(waypoint.Name);

        map["latitude"] = waypoint.Latitude.ToString(CultureInfo.InvariantCulture);
        map["longitude"] = waypoint.Longitude.ToString(CultureInfo.InvariantCulture);

        map["depth_cm"] = waypoint.Depth_cm.ToString(CultureInfo.InvariantCulture);
        map["timestamp"] = waypoint.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        map["type"] = waypoint.WaypointSymbol.LorrozoSymbol.ToString();
        map["original_name"] = TextEscaper.Sanitize(waypoint.WaypointSymbol.OriginalName);
        map["original_number"] = waypoint.WaypointSymbol.OriginalNumber.ToString(CultureInfo.InvariantCulture);
        map["original_type"] = waypoint.WaypointSymbol.OriginalType.ToString();

        Database.Insert("waypoint_waypoint_waypoints", map);
        // The waypoint's id is set first so the child inserts reference it.
        waypoint.Id = Database.LastInsertedID("waypoint_waypoint_waypoints");

        foreach (SonarNote waypointNote in waypoint.Notes)
        {
            waypointNote.Id = InsertNote(waypoint, waypointNote);
        }

        foreach (PhotoItem image in waypoint.Images)
        {
            // Each image is also written out as a JPEG file by InsertImage.
            image.Id = InsertImage(waypoint, image);
        }

        // The return value is queried again for the waypoint table after the child inserts, not
        // taken from waypoint.Id.
        return Database.LastInsertedID("waypoint_waypoint_waypoints");
    }

    /// <summary>
    /// Removes only the note row by its id.
    /// </summary>
    public void DeleteNote(SonarNote waypointNote)
    {
        Database.ExecuteNonQuery($@"DELETE FROM waypoint_waypoint_notes WHERE Id = ""{waypointNote.Id}""", false);
    }

    /// <summary>
    /// Removes only the image row by its id; this method does not delete the Layer_&lt;Id&gt;.jpg
    /// file.
    /// </summary>
    public void DeleteImage(PhotoItem waypointImage)
    {
        Database.ExecuteNonQuery($@"DELETE FROM waypoint_waypoint_images WHERE Id = ""{waypointImage.Id}""", false);
    }

    /// <summary>
    /// The waypoint must already have its final id, because that id is written into waypoint_id.
    /// The new note's id is returned and not set on the note.
    /// </summary>
    public long InsertNote(LorroZo.Models.Waypoint waypoint, SonarNote waypointNote)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map["waypoint_id"] = waypoint.Id.ToString(CultureInfo.InvariantCulture);
        map["timestamp"] = waypointNote.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        // The note text is passed through TextEscaper.Sanitize before storage, as are waypoint
        // names.
        map["note"] = TextEscaper.Sanitize(waypointNote.Note);

        Database.Insert("waypoint_waypoint_notes", map);
        return Database.LastInsertedID("waypoint_waypoint_notes");
    }

    /// <summary>
    /// The new row's id is both stored on the image and returned, and it also names the file
    /// written below.
    /// </summary>
    public long InsertImage(LorroZo.Models.Waypoint waypoint, PhotoItem waypointImage)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map["waypoint_id"] = waypoint.Id.ToString(CultureInfo.InvariantCulture);
        map["timestamp"] = waypointImage.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");

        Database.Insert("waypoint_waypoint_images", map);
        // The id is needed before the file is written, because the file name is built from it.
        waypointImage.Id = Database.LastInsertedID("waypoint_waypoint_images");

        try
        {
            // For example, an image whose row id is 12 is saved as images\Layer_12.jpg under the
            // current workspace directory.
            string folderName = $"Layer_{waypointImage.Id}.jpg";

            // CreateDirectory does nothing if the folder already exists, so this is called on
            // every insert.
            Directory.CreateDirectory(WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\images");

            // FileMode.Create overwrites any existing file with the same id's name.
            using (var fileStream = new FileStream(WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\images\" + folderName, System.IO.FileMode.Create))
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                // The image must be a BitmapSource that BitmapFrame.Create accepts. A failure is
                // caught below.
                encoder.Frames.Add(BitmapFrame.Create(waypointImage.Image));
                // Quality 100 is the JpegBitmapEncoder maximum, which keeps compression loss as
                // low as the encoder allows.
                encoder.QualityLevel = 100;
                encoder.Save(fileStream);
            }
        }
        catch (Exception ex)
        {
            // A file error is reported and swallowed. The database row stays and its id is still
            // returned, so a row can exist without its file.
            ExceptionReporter.ReportException(ex);
        }

        return waypointImage.Id;
    }

    /// <summary>
    /// Rewrites the note's timestamp and text by its id; waypoint_id stays unchanged.
    /// </summary>
    public void UpdateNote(SonarNote a)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["timestamp"] = a.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");
        map["note"] = TextEscaper.Sanitize(a.Note);

        Database.Update("waypoint_waypoint_notes", map, $"Id = '{a.Id}'");
    }

    /// <summary>
    /// Only the image row's timestamp is rewritten; the JPEG file is not touched.
    /// </summary>
    public void UpdateImage(PhotoItem a)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        map["timestamp"] = a.Time.ToString("yyyy-MM-dd HH:mm:ss.fff zzz");

        Database.Update("waypoint_waypoint_images", map, $"Id = '{a.Id}'");
    }
}

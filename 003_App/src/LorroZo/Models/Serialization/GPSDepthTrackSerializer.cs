/*
 * Stores GPS depth tracks in a SQLite database and rebuilds them from it: the track row, its track
 * points, sonar file records with their index entries, hardness layers with one value per point,
 * and profile samples. Insert writes the track row first, then the points, which get their ids
 * from a counter, then the sonar and hardness rows that refer to those ids. Load reverses this
 * through LoadSonarEntries, LoadHardnessLayers and LoadTrackPoints on one connection, and LoadAll
 * runs Load for each track row on the thread pool and waits for all of them. Bulk writes open a
 * second SQLiteConnection on the Database's connection and run in a transaction, while
 * single-column changes go through Database.Update.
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
using DotSpatial.Topology;
using LorroZo.Database;
using Point = System.Windows.Point;

namespace LorroZo.Models.Serialization
{
    public sealed class GPSDepthTrackSerializer : RepositoryBase
    {
        /// <summary>
        /// SQL text and table names are fetched once, at type initialization, from StringTable.
        /// Statements used with string.Format take positional arguments in the order of their call
        /// sites, such as track id then file type for SelectSonarFileSql. Statements used with
        /// command parameters take the named parameters added there.
        /// </summary>
        private static readonly string SonarFilesTable = StringTable.Lookup(1109215784);
        private static readonly string InsertSonarFileSql = StringTable.Lookup(1109215770);
        private static readonly string LinkSonarFilesSql = StringTable.Lookup(1109226894);
        private static readonly string LinkSonarFileSql = StringTable.Lookup(1109226754);
        private static readonly string SelectSonarFileSql = StringTable.Lookup(1109226641);
        private static readonly string InsertIndexEntrySql = StringTable.Lookup(1109226507);
        private static readonly string TrackPointsTable = StringTable.Lookup(1109227240);
        private static readonly string InsertTrackPointSql = StringTable.Lookup(1109227227);
        private static readonly string InsertHardnessValueSql = StringTable.Lookup(1109225946);
        private static readonly string SelectAllTracksSql = StringTable.Lookup(1109225626);
        private static readonly string SelectTrackSql = StringTable.Lookup(1109225719);
        private static readonly string TrackCountErrorFormat = StringTable.Lookup(1109225664);
        private static readonly string DeleteTracksSql = StringTable.Lookup(1109225494);
        private static readonly string WhereIdFormat = StringTable.Lookup(1109207331);
        private static readonly string DeleteTrackPointsSql = StringTable.Lookup(1109225570);
        private static readonly string UpdateDepthSql = StringTable.Lookup(1109226420);
        private static readonly string UnlinkTrackPointSql = StringTable.Lookup(1109226378);
        private static readonly string SaveFilenameSql = StringTable.Lookup(1109226256);
        private static readonly string SaveSonarFilenameSql = StringTable.Lookup(1109226142);
        private static readonly string SelectIndexEntriesSql = StringTable.Lookup(1109226105);
        private static readonly string SelectSonarFilesSql = StringTable.Lookup(1109228996);
        private static readonly string SelectHardnessLayersSql = StringTable.Lookup(1109228709);
        private static readonly string SelectTrackPointsSql = StringTable.Lookup(1109228564);
        private static readonly string SelectHardnessValuesSql = StringTable.Lookup(1109229474);
        private static readonly string HardnessValueWhereFormat = StringTable.Lookup(1109229424);
        private static readonly string UpdateHardnessValueSql = StringTable.Lookup(1109229379);
        private static readonly string ClearProfileSql = StringTable.Lookup(1109229282);
        private static readonly string InsertProfileSql = StringTable.Lookup(1109229103);
        private static readonly string ProfileTable = StringTable.Lookup(1109229150);
        private static readonly string InsertProfilePointSql = StringTable.Lookup(1109227961);
        private static readonly string SelectProfilePointsSql = StringTable.Lookup(1109227819);

        /// <summary>
        /// Set by LoadAll and read by Load to find tide stations. When Load runs without a prior
        /// LoadAll it is null, and Load falls back to WorkspaceManager.Instance.WorkspaceAssets.
        /// </summary>
        private Dictionary<Type, List<NamedRecord>> _assets;
        /// <summary>
        /// The base repository receives the track table name, which the update methods use as
        /// _tableName.
        /// </summary>
        public GPSDepthTrackSerializer(SQLiteDatabase database) : base(database, DBFieldAndTableNames.TableName) { }

         /// <summary>
         /// Returns the stored path unchanged. Every load path passes stored filenames through it,
         /// so a change here alters what each of them sees.
         /// </summary>
         private static string GetFilename (string fullpath)
         {
             return fullpath;
         }

        /// <summary>
        /// Writes a new track with all its dependent rows and returns the new track id. The asset
        /// is cast with as, so it must be a GPSDepthTrack.
        /// </summary>
        public override long Insert(NamedRecord asset)
        {
            var track = asset as GPSDepthTrack;

            // Values go in as SQL literal text: strings are quoted by InQuotes, and numbers use
            // the invariant culture so a decimal comma never reaches the SQL.
            var trackValues = new Dictionary<string, string>();
            trackValues[DBFieldAndTableNames.Name] = SQLiteDatabase.InQuotes(track.Name);
            trackValues[DBFieldAndTableNames.StartTimeUTC] = track.StartTime.UtcDateTime.ToString(UTCDateStorageFormat);
            trackValues[DBFieldAndTableNames.OriginalFilename] = SQLiteDatabase.InQuotes(track.OriginalFilename);
            trackValues[DBFieldAndTableNames.ConeAngle] = track.ConeAngle.ToString(CultureInfo.InvariantCulture);
            // The time zone column is left out for a track without one, and Load then reads it
            // back as no time zone.
            if (track.TimeZone != null)
                trackValues[DBFieldAndTableNames.TimeZone] = SQLiteDatabase.InQuotes(track.TimeZone.Id);

            trackValues[DBFieldAndTableNames.TideInfoSource] = TideInfoSourceToString(track.TideInfoSource);
            if (track.TideStation != null)
                trackValues[DBFieldAndTableNames.TideStationId] = track.TideStation.Id.ToString(CultureInfo.InvariantCulture);
            // A new, empty tide point set is created in the Database for each inserted track, and
            // its id is stored. The track's own UserTidePoints are not written here.
            trackValues[DBFieldAndTableNames.UserTidePointsId] = TidePointStore.CreateSet(Database).ToString(CultureInfo.InvariantCulture);
            trackValues[DBFieldAndTableNames.KeelOffset] = track.KeelOffset_cm.ToString(CultureInfo.InvariantCulture);
            trackValues[DBFieldAndTableNames.WaterLevelOffset] = track.WaterLevelOffset_cm.ToString(CultureInfo.InvariantCulture);
            Database.Insert(_tableName, trackValues);
            // Any negative value from LastInsertedID is clamped to 0.
            var tmpTrackID = Math.Max(0, Database.LastInsertedID(_tableName));

            // Points must be written before the hardness values, because InsertTrackPoints assigns
            // the DepthSample ids that InsertHardnessValues stores.
            InsertTrackPoints(track.Track_points, tmpTrackID);

            // Sonar file records are written only when the track has index entries.
            if (track.SonarIndexEntries != null)
                InsertSonarFiles(tmpTrackID, track.OriginalFilename, track.Filenames, track.SonarIndexEntries);

            if (track.hardness_manager != null)
            {
                var hardnessSerializer = new HardnessLayerRepository(Database);
                // Each layer is first written as a new HardnessLayer row to get an id. Its
                // per-point values are then stored under that id.
                foreach (var hardnessLayer in track.hardness_manager.HardnessLayers)
                {
                    long id = hardnessSerializer.WriteObject(hardnessLayer.Value);
                    InsertHardnessValues(track.Track_points, tmpTrackID, id, hardnessLayer.Key);
                }
            }

            return tmpTrackID;
        }

        /// <summary>
        /// Writes one sonar file row, one track link and the index entries for each file type in
        /// indexEntries, all in one transaction on a new connection. If any step throws, none of
        /// these rows are committed.
        /// </summary>
        public void InsertSonarFiles(long trackId, string firstFilename, Dictionary<int, string> fileNames, Dictionary<int, List<SonarFileIndexEntry>> indexEntries)
        {
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                dbConnection.Open();
                using (var myTransaction = dbConnection.BeginTransaction())
                {
                    // The link rows use ids predicted from the last id in the sonar files table.
                    // Each insert below adds one, so with a last id of 7 the first file links to 8
                    // and the second to 9. This holds only while that table's ids are handed out
                    // one after another with no other inserts in between.
                    var numFiles = Math.Max(0, Database.LastInsertedID(SonarFilesTable));
                    foreach (var entries in indexEntries)
                    {

                        // fileNames must hold a path for each key of indexEntries, and that file
                        // must exist on disk, because its byte length is read here.
                        // FileInfo.Length throws for a missing file.
                        var filesize = new FileInfo(fileNames[entries.Key]).Length;

                        using (var cmd = dbConnection.CreateCommand())
                        {
                            cmd.CommandText = InsertSonarFileSql;
                            cmd.Parameters.AddWithValue("@filename", fileNames[entries.Key]);
                            cmd.Parameters.AddWithValue("@filesize", filesize.ToString(CultureInfo.InvariantCulture));
                            cmd.Parameters.AddWithValue("@type", entries.Key.ToString(CultureInfo.InvariantCulture));
                            cmd.ExecuteNonQuery();
                            numFiles++;
                        }

                        using (SQLiteCommand command = dbConnection.CreateCommand())
                        {
                            command.CommandText = LinkSonarFilesSql;
                            command.Parameters.AddWithValue("@track_id", trackId.ToString(CultureInfo.InvariantCulture));
                            command.Parameters.AddWithValue("@sonarindexentry_id", numFiles.ToString(CultureInfo.InvariantCulture));
                            command.ExecuteNonQuery();
                        }


                        // The transaction's own connection is passed, so the index entry inserts
                        // are committed together with their file row.
                        InsertIndexEntries(entries.Value, numFiles, dbConnection);
                    }

                    myTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Single-file form of InsertSonarFiles. It writes the file row, the track link and the
        /// file's index entries in one transaction.
        /// </summary>
        public void InsertSonarFile(List<SonarFileIndexEntry> indexEntries, long trackId, string filename, int filetype)
        {
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                dbConnection.Open();
                using (var myTransaction = dbConnection.BeginTransaction())
                {
                    // The file at filename must exist, since its length is stored as the filesize
                    // column.
                    var filesize = new FileInfo(filename).Length;
                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandText = InsertSonarFileSql;
                        cmd.Parameters.AddWithValue("@filename", filename);
                        cmd.Parameters.AddWithValue("@filesize", filesize.ToString(CultureInfo.InvariantCulture));
                        cmd.Parameters.AddWithValue("@type", filetype.ToString(CultureInfo.InvariantCulture));
                        cmd.ExecuteNonQuery();
                    }

                    var indexentryid = Database.LastInsertedID(SonarFilesTable) + 1;
                    using (SQLiteCommand command = dbConnection.CreateCommand())
                    {
                        command.CommandText = LinkSonarFileSql;
                        command.Parameters.AddWithValue("@track_id", trackId.ToString(CultureInfo.InvariantCulture));
                        command.Parameters.AddWithValue("@sonarindexentry_id", indexentryid.ToString(CultureInfo.InvariantCulture));
                        command.ExecuteNonQuery();
                    }
                    InsertIndexEntries(indexEntries, indexentryid, dbConnection);

                    myTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Get list of sonar file index entries for a specific track ID and sonar file type
        /// </summary>
        /// <param name="trackId"></param>
        /// <param name="filetype"></param>
        /// <returns></returns>
        public List<SonarFileIndexEntry> GetSonarIndexEntries(long trackId, int filetype)
        {
            // Returns an empty list when no sonar file of that type is linked to the track.
            var retVal = new List<SonarFileIndexEntry>();
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                dbConnection.Open();
                using (SQLiteCommand dataReaderCmd = new SQLiteCommand(string.Format(SelectSonarFileSql, trackId.ToString(CultureInfo.InvariantCulture), filetype.ToString(CultureInfo.InvariantCulture)), dbConnection))
                {
                    using (var reader = dataReaderCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0);
                            string filename = GetFilename(reader.GetString(1));
                            // Only the first row the query yields is read, and its entries are
                            // returned at once. Any further rows are ignored.
                            return ReadIndexEntries(id, filename, dbConnection);
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs on the caller's connection and opens no transaction of its own, so the caller's
        /// transaction covers these inserts. One command is built with placeholder parameters, and
        /// only their values change per entry. end_index is not stored; ReadIndexEntries rebuilds
        /// it on load.
        /// </summary>
        public void InsertIndexEntries(IEnumerable<SonarFileIndexEntry> indexEntries, long fileId, SQLiteConnection dbConnection)
        {
            using (var cmd = dbConnection.CreateCommand())
            {
                cmd.CommandText = InsertIndexEntrySql;

                cmd.Parameters.AddWithValue("@sonarfile_id", string.Empty);
                cmd.Parameters.AddWithValue("@time_offset_ms", string.Empty);
                cmd.Parameters.AddWithValue("@end_time", string.Empty);
                cmd.Parameters.AddWithValue("@ping_length", string.Empty);
                cmd.Parameters.AddWithValue("@header_length", string.Empty);
                cmd.Parameters.AddWithValue("@num_pings", string.Empty);
                cmd.Parameters.AddWithValue("@file_index", string.Empty);
                cmd.Parameters.AddWithValue("@upper_limit", string.Empty);
                cmd.Parameters.AddWithValue("@lower_limit", string.Empty);
                foreach (var indexEntry in indexEntries)
                {
                    cmd.Parameters["@sonarfile_id"].Value = fileId.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@time_offset_ms"].Value = indexEntry.time_offset_ms.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@end_time"].Value = indexEntry.end_time.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@file_index"].Value = indexEntry.file_index.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@ping_length"].Value = indexEntry.ping_length.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@header_length"].Value = indexEntry.header_length.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@num_pings"].Value = indexEntry.num_pings.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@upper_limit"].Value = indexEntry.upper_limit.ToString(CultureInfo.InvariantCulture);
                    cmd.Parameters["@lower_limit"].Value = indexEntry.lower_limit.ToString(CultureInfo.InvariantCulture);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts the points for trackId in one transaction, then gives each DepthSample the id it
        /// is expected to have received.
        /// </summary>
        public void InsertTrackPoints(IEnumerable<DepthSample> trackPoints, long trackId)
        {
            // Read before the inserts. With a last id of 100 and three points, the points get 101,
            // 102 and 103 in enumeration order.
            var counter = Math.Max(0, Database.LastInsertedID(TrackPointsTable));
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            using (var cmd = dbConnection.CreateCommand())
            {
                dbConnection.Open();
                using (var myTransaction = dbConnection.BeginTransaction())
                {
                    cmd.CommandText = InsertTrackPointSql;
                    cmd.Parameters.AddWithValue("@trackId", string.Empty);
                    cmd.Parameters.AddWithValue("@Latitude", string.Empty);
                    cmd.Parameters.AddWithValue("@Longitude", string.Empty);
                    cmd.Parameters.AddWithValue("@DepthCM", string.Empty);
                    cmd.Parameters.AddWithValue("@TimeOffsetMS", string.Empty);
                    foreach (var trackPoint in trackPoints)
                    {
                        cmd.Parameters["@trackId"].Value = trackId.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@Latitude"].Value = trackPoint.Latitude.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@Longitude"].Value = trackPoint.Longitude.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@DepthCM"].Value = trackPoint.GetDepth().ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@TimeOffsetMS"].Value = trackPoint.GetOrder().ToString(CultureInfo.InvariantCulture);
                        cmd.ExecuteNonQuery();
                    }
                    // Commit transaction
                    myTransaction.Commit();
                }
            }

            // trackPoints is enumerated a second time here, so it must yield the same items in the
            // same order as during the inserts. A lazily built sequence that creates new objects
            // would leave the stored points without ids.
            foreach (var trackPoint in trackPoints)
            {
                trackPoint.Id = ++counter;
            }
        }

        /// <summary>
        /// Adds points to a track that already exists. Unlike Insert, it reuses the ids of layers
        /// already held by hardness_manager instead of writing new layer rows.
        /// </summary>
        public void InsertTrackPointsAndHardness(GPSDepthTrack track, IEnumerable<DepthSample> trackPoints)
        {
            InsertTrackPoints(trackPoints, track.Id);
            if (track.hardness_manager != null)
            {
                foreach (var hardnessLayer in track.hardness_manager.HardnessLayers)
                {
                    var layerId = hardnessLayer.Value.Id;
                    InsertHardnessValues(trackPoints, track.Id, layerId, hardnessLayer.Key);
                }
            }
        }
        
        /// <summary>
        /// Writes one track–layer mapping row, then one hardness value per point for the given
        /// bottom type. Each value is keyed by trackPoint.Id, so the points must already carry
        /// their database ids.
        /// </summary>
        public void InsertHardnessValues(IEnumerable<DepthSample> trackPoints, long trackId, long layerId, eBottomType type)
        {
            var mappingValues = new Dictionary<string, string>();
            mappingValues[TrackPointFieldAndTableNames.TrackIdLayerMapping] = trackId.ToString(CultureInfo.InvariantCulture);
            mappingValues[TrackPointFieldAndTableNames.HardnessLayerId] = layerId.ToString(CultureInfo.InvariantCulture);
            // The mapping row goes in through a separate call on Database and is not part of the
            // transaction below.
            Database.Insert(TrackPointFieldAndTableNames.TrackTableName_layerMapping, mappingValues);

            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            using (var cmd = dbConnection.CreateCommand())
            {
                dbConnection.Open();
                using (var myTransaction = dbConnection.BeginTransaction())
                {
                    cmd.CommandText = InsertHardnessValueSql;
                    cmd.Parameters.AddWithValue("@layer_id", string.Empty);
                    cmd.Parameters.AddWithValue("@Id", string.Empty);
                    cmd.Parameters.AddWithValue("@DepthCM", string.Empty);
                    // The @DepthCM parameter receives the point's stored hardness for this layer's
                    // type, not its depth.
                    foreach (var trackPoint in trackPoints)
                    {
                        cmd.Parameters["@layer_id"].Value = layerId.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@Id"].Value = trackPoint.Id.ToString(CultureInfo.InvariantCulture);
                        cmd.Parameters["@DepthCM"].Value = trackPoint.GetStoredHardness(type).ToString(CultureInfo.InvariantCulture);
                        cmd.ExecuteNonQuery();
                    }
                    // Commit transaction
                    myTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Loads each track row in parallel and returns the tracks once all work items have
        /// finished. Order in the result follows completion, not row order, and a track whose Load
        /// throws is left out.
        /// </summary>
        public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> assets)
        {
            // Load reads this field to look up tide stations, so it must be set before any
            // work item starts.
            _assets = assets;
            string message = "Importing Tracks...";
            ProgressChanged?.Invoke(this, new System.ComponentModel.ProgressChangedEventArgs(0, message));
            var tracks = Database.GetDataTable(SelectAllTracksSql);

            var numRows = tracks.Rows.Count;
            var rowsLoaded = 0;
            var retVal = new ConcurrentBag<NamedRecord>();
            // Guards the wait below: with no rows, no work item would ever set the event, and
            // WaitOne would block forever.
            if (numRows > 0)
            {
                using (ManualResetEvent resetEvent = new ManualResetEvent(false))
                {
                    foreach (DataRow row in tracks.Rows)
                    {
                        // In C# 5 and later each foreach iteration has its own row variable, so
                        // each delegate loads its own track.
                        ThreadPool.QueueUserWorkItem(
                        delegate
                        {
                            try
                            {
                                retVal.Add(Load((long)row[DBFieldAndTableNames.ID]));
                            }
                            catch (Exception ex)
                            {
                                // A failing track is reported in a message box, and the remaining
                                // tracks keep loading.
                                MessageBox.Show(ex.Message);
                            }
                            finally
                            {
                                if (ProgressChanged != null)
                                {
                                    // rowsLoaded is counted only while a handler is attached. Each
                                    // step reports a whole percentage, so 3 of 4 rows gives
                                    // (int)(300.0 / 4) = 75.
                                    System.Threading.Interlocked.Increment(ref rowsLoaded);
                                    ProgressChanged.Invoke(
                                     this, new System.ComponentModel.ProgressChangedEventArgs(
                                      (int)((rowsLoaded * 100.0) / tracks.Rows.Count), message));
                                }
                                // numRows counts down from the row count. Only the work item that
                                // brings it to 0 sets the event, whatever order the items finish
                                // in.
                                if (System.Threading.Interlocked.Decrement(ref numRows) == 0) resetEvent.Set();
                            }
                        });
                    }
                    resetEvent.WaitOne();
                }
            }
            return new List<NamedRecord>(retVal);
        }

        /// <summary>
        /// Rebuilds one track from its row, tide data, sonar entries, points, hardness layers and
        /// recorded file size. It throws when the select does not return exactly one row for id.
        /// </summary>
        public override NamedRecord Load(long id)
        {
            long tideTableId;
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                dbConnection.Open();
                var allTracks = Database.GetDataTable(string.Format(SelectTrackSql, id));
                if (allTracks.Rows.Count != 1)
                    throw new Exception(string.Format(TrackCountErrorFormat, allTracks.Rows.Count, id));

                // A NULL tide station or tide point set column becomes 0, which both branches
                // below treat as none.
                var tideStationId = allTracks.Rows[0].IsNull(DBFieldAndTableNames.TideStationId)
                                        ? (long)0
                                        : (long)allTracks.Rows[0][DBFieldAndTableNames.TideStationId];
                tideTableId = allTracks.Rows[0].IsNull(DBFieldAndTableNames.UserTidePointsId) ? (long)0 : (long)allTracks.Rows[0][DBFieldAndTableNames.UserTidePointsId];
                  TideStation tideStation = null;
                if (tideStationId != 0)
                {
                    // The station is matched by Id. It stays null when no loaded station has that
                    // id.
                    if (_assets != null && _assets[typeof(TideStation)] != null)
                        tideStation = _assets[typeof(TideStation)].FirstOrDefault(x => (x as TideStation).Id == tideStationId) as TideStation;
                    else if (WorkspaceManager.Instance.WorkspaceAssets[typeof(TideStation)] != null)
                        tideStation = WorkspaceManager.Instance.WorkspaceAssets[typeof(TideStation)].FirstOrDefault(x => (x as TideStation).Id == tideStationId) as TideStation;
                }

                UserTidePoints tidePoints = null;
                if (tideTableId != 0)
                {
                    var tidePointStore = new TidePointStore(Database);
                    tidePoints = new UserTidePoints();
                    tidePoints.TidePointsTableId = tideTableId;
                    // The tide points are read on this connection.
                    tidePoints.TideOffsetPoints = tidePointStore.ReadPoints(tideTableId, dbConnection);
                }

                long sonarDefaultID;
                Dictionary<int, string> fileNames;
                // sonarEntries is null when no linked sonar file has index entries. fileNames and
                // sonarDefaultID are filled either way.
                var sonarEntries = LoadSonarEntries(id, out sonarDefaultID, out fileNames, dbConnection);
                // Layers are read through Database, not this connection. Their per-point values
                // are attached to the points inside LoadTrackPoints.
                var layers = LoadHardnessLayers(id);
                // The time zone column must hold an id known to the system, or be empty, as the
                // insert leaves it for a track without one. FindSystemTimeZoneById throws on an
                // unknown id.
                GPSDepthTrack retVal =
                    new GPSDepthTrack(
                        LoadTrackPoints(id, layers, dbConnection),
                        DateTimeOffset.Parse(allTracks.Rows[0][DBFieldAndTableNames.StartTimeUTC] as string),
                        allTracks.Rows[0][DBFieldAndTableNames.TimeZone] is string timeZoneId ? TimeZoneInfo.FindSystemTimeZoneById(timeZoneId) : null,
                        fileNames,
                        sonarEntries,
                        null,
                        sonarDefaultID,
                        id)
                    {
                        Name = allTracks.Rows[0][DBFieldAndTableNames.Name] as string,
                        OriginalFilename = GetFilename(allTracks.Rows[0][DBFieldAndTableNames.OriginalFilename] as string),
                        UserTidePoints = tidePoints,
                        TideInfoSource =
                            ParseTideInfoSource(
                                allTracks.Rows[0][DBFieldAndTableNames.TideInfoSource] as string),
                        TideStation = tideStation,
                        ConeAngle = (int) (long) allTracks.Rows[0][DBFieldAndTableNames.ConeAngle],
                        KeelOffset_cm = (int) (long) allTracks.Rows[0][DBFieldAndTableNames.KeelOffset],
                        WaterLevelOffset_cm = (float) (double) allTracks.Rows[0][DBFieldAndTableNames.WaterLevelOffset],
                    };

                // Each layer's settings are read by layer id and wrapped in a HardnessLayerEntry
                // that carries that same id. This lets later calls such as
                // InsertTrackPointsAndHardness write values under it.
                foreach (var layer in layers)
                {
                    var layerSettings = new HardnessLayerRepository(Database).GetSettings(layer.Item2);
                    retVal.hardness_manager.AddHardnessLayer(new HardnessLayerEntry(layerSettings, retVal, layer.Item1) { Id = layer.Item2 });
                }
                // Matched on the exact OriginalFilename string stored at import, and 0 when no
                // sonar file row has that name.
                retVal.FileSize = ReadFileSize(retVal.OriginalFilename, dbConnection);
                dbConnection.Close();
                return retVal;
            }
        }

        /// <summary>
        /// The byte length the sonar files table recorded for the file on import (the filename and
        /// filesize columns InsertSonarFileSql fills), or 0 when no row names the file.
        /// </summary>
        long ReadFileSize(string filename, SQLiteConnection dbConnection)
        {
            using (var cmd = new SQLiteCommand("SELECT filesize FROM " + SonarFilesTable + " WHERE filename = @filename LIMIT 1", dbConnection))
            {
                cmd.Parameters.AddWithValue("@filename", filename);
                var size = cmd.ExecuteScalar();
                // ExecuteScalar gives null when no row matches and DBNull when the column is NULL;
                // both map to 0.
                return size == null || size is DBNull ? 0 : Convert.ToInt64(size, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Builds a comma-separated id list such as "3,7,12" and formats it into DeleteTracksSql as
        /// one statement. Each asset is cast with as to GPSDepthTrack.
        /// </summary>
        public override void Delete(IEnumerable<NamedRecord> assets)
        {
            var tidesToDelete = new List<long>();

            foreach (var asset in assets)
            {
                tidesToDelete.Add((asset as GPSDepthTrack).Id);
            }

            Database.ExecuteNonQuery(string.Format(DeleteTracksSql,
                                              string.Join(",", tidesToDelete.Select(x => x.ToString(CultureInfo.InvariantCulture))).
                                                  TrimEnd(',')));
        }


        /// <summary>
        /// Like the single-column updates that follow, this rewrites one column of the track row
        /// picked by WhereIdFormat with track.Id, using the same value formatting as Insert.
        /// </summary>
        public void UpdateName(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.Name] = SQLiteDatabase.InQuotes(track.Name);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id)); 
        }

        /// <summary>
        /// Formats all point ids into one comma-separated list, for example "101,102", and runs a
        /// single DeleteTrackPointsSql statement.
        /// </summary>
        public void DeleteTrackPoints(IList<DepthSample> trackPoints)
        {
            Database.ExecuteNonQuery(string.Format(DeleteTrackPointsSql, string.Join(",", trackPoints.Select(x => x.Id.ToString(CultureInfo.InvariantCulture))).TrimEnd(',')));
        }

        /// <summary>
        /// Rewrites the depth of each given point in one transaction. The command text is rebuilt
        /// per point because the values are formatted into the SQL, not passed as parameters.
        /// </summary>
        public void UpdateDepths(IEnumerable<DepthSample> trackPoints)
        {
            
            using (var con = new SQLiteConnection(Database.dbConnection, true))
            using (var cmd = con.CreateCommand())
            {
                con.Open();
                using (var myTransaction = con.BeginTransaction())
                {
                    foreach (var trackPoint in trackPoints)
                    {
                        cmd.CommandText = string.Format(UpdateDepthSql, trackPoint.GetDepth().ToString(CultureInfo.InvariantCulture),
                            trackPoint.Id.ToString(CultureInfo.InvariantCulture));
                        cmd.ExecuteNonQuery();
                    }
                    myTransaction.Commit();
                }
            }


            
        }

        /// <summary>
        /// Single-point form of UpdateDepths, through Database.Update with no explicit transaction.
        /// </summary>
        public void UpdateTrackPointDepth(DepthSample trackPoint)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[TrackPointFieldAndTableNames.DepthCM] = trackPoint.GetDepth().ToString(CultureInfo.InvariantCulture);
            Database.Update(TrackPointsTable, updateValues,
                             string.Format(WhereIdFormat, trackPoint.Id.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Runs UnlinkTrackPointSql formatted with the track id, then the point id.
        /// </summary>
        public void UnlinkTrackPoint(GPSDepthTrack track, DepthSample trackPoint)
        {
            Database.ExecuteNonQuery(
                string.Format(UnlinkTrackPointSql, track.Id, trackPoint.Id));
        }

        public void UpdateConeAngle(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.ConeAngle] = track.ConeAngle.ToString(CultureInfo.InvariantCulture);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id));
        }

        public void UpdateKeelOffset(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.KeelOffset] = track.KeelOffset_cm.ToString(CultureInfo.InvariantCulture);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id));
        }

        public void UpdateWaterLevelOffset(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.WaterLevelOffset] = track.WaterLevelOffset_cm.ToString(CultureInfo.InvariantCulture);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id));
        }

        /// <summary>
        /// track.TimeZone must not be null here, since its Id is read directly.
        /// </summary>
        public void UpdateTimeZone(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.TimeZone] = SQLiteDatabase.InQuotes(track.TimeZone.Id);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id));
        }

        /// <summary>
        /// Stored in UTC with UTCDateStorageFormat, the same form Insert writes and Load passes to
        /// DateTimeOffset.Parse.
        /// </summary>
        public void UpdateStartTime(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.StartTimeUTC] = track.StartTime.UtcDateTime.ToString(UTCDateStorageFormat);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id.ToString(CultureInfo.InvariantCulture)));
        }

        public void UpdateTideInfoSource(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.TideInfoSource] = TideInfoSourceToString(track.TideInfoSource);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Maps the stored text back to eTideInfoSource. It matches the exact names
        /// TideInfoSourceToString writes, including the lowercase user member, and any other text,
        /// or null, yields None.
        /// </summary>
        eTideInfoSource ParseTideInfoSource(string enumString)
        {
            if (enumString == GPSDepthTrack.ESource.user.ToString())
                return eTideInfoSource.User;
            if (enumString == GPSDepthTrack.ESource.TideStation.ToString())
                return eTideInfoSource.TideStation;
            return eTideInfoSource.None;
        }
        /// <summary>
        /// Inverse of ParseTideInfoSource. Any value other than User or TideStation is stored as
        /// the None name.
        /// </summary>
        string TideInfoSourceToString(eTideInfoSource source)
        {
            switch (source)
            {
                case eTideInfoSource.User:
                    return GPSDepthTrack.ESource.user.ToString();
                case eTideInfoSource.TideStation:
                    return GPSDepthTrack.ESource.TideStation.ToString();
                default:
                    return GPSDepthTrack.ESource.None.ToString();
            }
        }

        /// <summary>
        /// When the track has no station, null is handed to Database.Update for the station column
        /// instead of an id.
        /// </summary>
        public void UpdateTideStation(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            if (track.TideStation != null)
                updateValues[DBFieldAndTableNames.TideStationId] = track.TideStation.Id.ToString(CultureInfo.InvariantCulture);
            else
                updateValues[DBFieldAndTableNames.TideStationId] = null;
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id.ToString(CultureInfo.InvariantCulture)));
        }

        public void UpdateOriginalFilename(GPSDepthTrack track)
        {
            var updateValues = new Dictionary<string, string>();
            updateValues[DBFieldAndTableNames.OriginalFilename] = SQLiteDatabase.InQuotes(track.OriginalFilename);
            Database.Update(_tableName, updateValues, string.Format(WhereIdFormat, track.Id.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// For each file type in track.Filenames, runs two statements, each formatted with the
        /// quoted path, the track id and the type key.
        /// </summary>
        public void InsertFilenames(GPSDepthTrack track)
        {
            foreach (var filename in track.Filenames)
            {
                Database.ExecuteNonQuery(string.Format(SaveFilenameSql, SQLiteDatabase.InQuotes(filename.Value), track.Id.ToString(CultureInfo.InvariantCulture),
                                                   filename.Key.ToString(CultureInfo.InvariantCulture)));
                Database.ExecuteNonQuery(string.Format(SaveSonarFilenameSql, SQLiteDatabase.InQuotes(filename.Value), track.Id.ToString(CultureInfo.InvariantCulture),
                                                   filename.Key.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Reads the index entries of one sonar file and tags each with firstFilename. Each entry's
        /// end_index is set to the file_index of the entry read after it.
        /// </summary>
        List<SonarFileIndexEntry> ReadIndexEntries(long sonarFileId, string firstFilename, SQLiteConnection dbConnection)
        {
            var retVal = new List<SonarFileIndexEntry>();
            using (SQLiteCommand cmd = new SQLiteCommand(string.Format(SelectIndexEntriesSql, sonarFileId.ToString(CultureInfo.InvariantCulture)), dbConnection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                int counter = 0;
                while (reader.Read())
                {
                   retVal.Add(new SonarFileIndexEntry()
                    {
                        time_offset_ms = reader.GetInt32(0),
                        end_time = reader.GetInt32(1),
                        file_index = reader.GetInt64(2),
                        ping_length = reader.GetInt32(3),
                        header_length = reader.GetInt32(4),
                        num_pings = reader.GetInt32(5),
                        upper_limit = reader.GetDouble(6),
                        lower_limit = reader.GetDouble(7),
                        file_name = firstFilename,

                    });
                   // For file_index values 0, 4096 and 9000, the first two entries get end_index
                   // 4096 and 9000, while the last keeps its default.
                   if (counter > 0)
                       retVal[counter - 1].end_index = retVal[counter].file_index;
                    counter++;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Loads the sonar files of a track and their index entries, keyed by sonar file type
        /// </summary>
        /// <param name="trackId">The databases track ID</param>
        Dictionary<int, List<SonarFileIndexEntry>> LoadSonarEntries(long trackId, out long sonarTypeDefaultId, out Dictionary<int, string> fileNames, SQLiteConnection dbConnection)
        {
            var sonarEntries = new Dictionary<int, List<SonarFileIndexEntry>>();
            var retVal = false;
            sonarTypeDefaultId = 0;
            fileNames = new Dictionary<int, string>();
            using (SQLiteCommand cmd = new SQLiteCommand(string.Format(SelectSonarFilesSql, trackId.ToString(CultureInfo.InvariantCulture)), dbConnection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var index_id = reader.GetInt64(0);
                    var filetype = reader.GetInt32(1);
                    var fileid = reader.GetInt64(2);
                    // File types in this list mark the track's default sonar file. When several
                    // are present, the one read last sets sonarTypeDefaultId.
                    switch ((DepthLevel)filetype)
                    {
                        case DepthLevel.LowrancePrimary:
                        case DepthLevel.LowranceSecondary:
                        case DepthLevel.LowranceDownscan:
                        case DepthLevel.LowranceSIBoth:
                        case DepthLevel.LowranceSLG:
                        case DepthLevel.HumminbirdPrimary:
                        case DepthLevel.LowranceSIStarboard:
                        case DepthLevel.LowranceSIPort:
                            sonarTypeDefaultId = fileid;
                            break;
                    }
                    // The filename is recorded even when the file has no index entries, and a
                    // later row of the same type replaces an earlier one.
                    fileNames[filetype] =  GetFilename(reader.GetString(3));
                    var entries = ReadIndexEntries(index_id, fileNames[filetype], dbConnection);
                    if (entries.Count > 0)
                    {
                        retVal = true;
                        sonarEntries[filetype] = entries;
                    }
                }
            }
            // null, not an empty dictionary, signals that no sonar file had entries.
            if (!retVal)
                return null;
            return sonarEntries;
        }

        /// <summary>
        /// Returns a (bottom type, layer id) pair for each hardness layer linked to the track.
        /// Enum.Parse throws if a stored type name is not an eBottomType member.
        /// </summary>
        List<Tuple<eBottomType, long>> LoadHardnessLayers(long trackId)
        {
            var hardnessLayers = new List<Tuple<eBottomType, long>>();
            var hardnessTable = Database.GetDataTable(string.Format(SelectHardnessLayersSql, trackId.ToString(CultureInfo.InvariantCulture)));
            foreach (DataRow row in hardnessTable.Rows)
            {
                var id = (long) row[DBFieldAndTableNames.ID];
                var type = (eBottomType) Enum.Parse(typeof (eBottomType), row[HardnessFieldAndTableNames.HardnessType] as string);
                hardnessLayers.Add(new Tuple<eBottomType, long>(type, id));
            }

            return hardnessLayers;
        }

        /// <summary>
        /// Rows that fail to read, for example because of a NULL column, are skipped, and the
        /// remaining points are still returned.
        /// </summary>
        private List<DepthSample> ReadTrackPoints(long trackId, SQLiteConnection dbConnection)
        {
            var retVal = new List<DepthSample>();
            using (SQLiteCommand cmd = new SQLiteCommand(string.Format(SelectTrackPointsSql, trackId.ToString(CultureInfo.InvariantCulture)), dbConnection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    try
                    {
                        var point = new DepthSample(reader.GetInt64(0))
                        {
                            Latitude = reader.GetDouble(1),
                            Longitude = reader.GetDouble(2)
                        };
                        point.SetDepth(reader.GetDouble(3));
                        // The order value is read as a 64-bit integer and narrowed to int.
                        point.SetOrder((int)reader.GetInt64(4));
                        retVal.Add(point);
                    }
                    catch (Exception)
                    {}         
                }
               
            }
            return retVal;
        }

        /// <summary>
        /// Reads the points first, because hardness values can only be attached to points that
        /// already exist with their ids.
        /// </summary>
        public List<DepthSample> LoadTrackPoints(long trackId, List<Tuple<eBottomType, long>> layers, SQLiteConnection dbConnection)
        {
            List<DepthSample> retVal = ReadTrackPoints(trackId, dbConnection);
           
            LoadHardnessValues(retVal, layers, dbConnection);
            return retVal;
        }


        /// <summary>
        /// Builds a map from layer id to (point id → value), then copies each value onto the point
        /// with the matching Id. Points with no stored value in a layer are left unchanged.
        /// </summary>
        void LoadHardnessValues(List<DepthSample> points, 
                                                          List<Tuple<eBottomType, long>> layers, 
                                                          SQLiteConnection dbConnection)
        {
            var hardnessMapping = new Dictionary<long, Dictionary<long, float>>();
            foreach (var l in layers)
            {
                hardnessMapping[l.Item2] = new Dictionary<long, float>();
            }

            foreach (var layerDict in hardnessMapping)
            {
                using (SQLiteCommand cmd =
                    new SQLiteCommand(string.Format(SelectHardnessValuesSql, layerDict.Key.ToString(CultureInfo.InvariantCulture)), dbConnection))
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        try
                        {

                            // A later row for the same point id overwrites an earlier one, and
                            // rows that fail to read are skipped.
                            hardnessMapping[(long)layerDict.Key][reader.GetInt64(0)] =
                                (float) reader.GetDouble(1);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

            foreach (var layer in layers)
            {
                var depthLayer = hardnessMapping[layer.Item2];
                // Each point is looked up in each layer, so the work grows with layers × points.
                for (int j = 0; j < points.Count; j++)
                {
                    float depthval;
                    if (depthLayer.TryGetValue(points[j].Id, out depthval))
                    {
                        points[j].SetStoredHardness(layer.Item1, depthval);
                    }
                }
            }

        }


        /// <summary>
        /// Reads the track's layers from the database on each call, then issues one update per
        /// layer for this point, keyed by layer id and point id.
        /// </summary>
        public void UpdatePointHardness(GPSDepthTrack track, DepthSample trackPoint)
        {
            var hardnessLayers = LoadHardnessLayers(track.Id);

            foreach (var layer in hardnessLayers)
            {
                var mappingValues = new Dictionary<string, string>();
                mappingValues[HardnessFieldAndTableNames.DepthCM] = trackPoint.GetStoredHardness(layer.Item1).ToString(CultureInfo.InvariantCulture);
                Database.Update(HardnessFieldAndTableNames.TableName, mappingValues,
                                   string.Format(HardnessValueWhereFormat, layer.Item2, trackPoint.Id));
            }
        }

        /// <summary>
        /// Rewrites the stored hardness of every given point in every layer of the track in one
        /// transaction. With 2 layers and 500 points, that is 1000 statements.
        /// </summary>
        public void UpdateTrackHardness(GPSDepthTrack track, IEnumerable<DepthSample> trackPoints)
        {
            var hardnessLayers = Database.GetDataTable(string.Format(SelectHardnessLayersSql,track.Id.ToString(CultureInfo.InvariantCulture)));
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            using (var cmd = dbConnection.CreateCommand())
            {
                dbConnection.Open();
                using (var myTransaction = dbConnection.BeginTransaction())
                {
                    foreach (DataRow row in hardnessLayers.Rows)
                    {
                        var layerId = (long)row[DBFieldAndTableNames.ID];
                        var type = (eBottomType)Enum.Parse(typeof(eBottomType), row[HardnessFieldAndTableNames.HardnessType] as string);

                        foreach (var trackPoint in trackPoints)
                        {
                            cmd.CommandText = string.Format(UpdateHardnessValueSql, trackPoint.GetStoredHardness(type).ToString(CultureInfo.InvariantCulture), layerId.ToString(CultureInfo.InvariantCulture), trackPoint.Id.ToString(CultureInfo.InvariantCulture));
                                
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Commit transaction
                    myTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces the profile of one kind for id: the old profile is cleared and a new profile
        /// row inserted, then the samples are written under that row's id.
        /// </summary>
        internal void SaveProfilePoints(long id, ProfileKind type, List<Samples.Sample<double>> data)
        {
            Database.ExecuteNonQuery(string.Format(ClearProfileSql, id.ToString(CultureInfo.InvariantCulture), type.ToString()));
            Database.ExecuteNonQuery(string.Format(InsertProfileSql, id.ToString(CultureInfo.InvariantCulture), type.ToString()));
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                dbConnection.Open();
                using (var cmd = dbConnection.CreateCommand())
                {
                    using (var myTransaction = dbConnection.BeginTransaction())
                    {
                        // The new profile row's id is taken from LastInsertedID, so nothing may
                        // insert into the profile table between the insert above and this read.
                        var table_id = Database.LastInsertedID(ProfileTable);
                        cmd.CommandText = InsertProfilePointSql;
                        cmd.Parameters.AddWithValue("@file_id", string.Empty);
                        cmd.Parameters.AddWithValue("@TimeOffsetMS", string.Empty);
                        cmd.Parameters.AddWithValue("@DepthCM", string.Empty);
                        cmd.Parameters["@file_id"].Value = table_id.ToString(CultureInfo.InvariantCulture);
                        foreach (var dataentry in data)
                        {
                            // Sample keys are cast to int, so a key of 1234.9 is stored as 1234.
                            cmd.Parameters["@TimeOffsetMS"].Value =
                                ((int)dataentry.Key).ToString(CultureInfo.InvariantCulture);
                            cmd.Parameters["@DepthCM"].Value = dataentry.Value.ToString(CultureInfo.InvariantCulture);
                            cmd.ExecuteNonQuery();
                        }

                        myTransaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the samples of one profile kind for id and returns null, not an empty list, when
        /// there are none.
        /// </summary>
        internal List<Samples.Sample<double>> LoadProfilePoints(long id, ProfileKind type)
        {
            // Declare the return variable
            var retVal = new List<Samples.Sample<double>>();
            using (var dbConnection = new SQLiteConnection(Database.dbConnection, true))
            {
                using (
                    SQLiteCommand cmd =
                        new SQLiteCommand(string.Format(SelectProfilePointsSql, id.ToString(CultureInfo.InvariantCulture), type.ToString()),
                                          dbConnection))
                {
                    dbConnection.Open();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Both columns are read as 32-bit integers, so depths written with a
                            // fractional part come back whole only if the column holds integers.
                            retVal.Add(new Samples.Sample<double>(reader.GetInt32(0), (double)reader.GetInt32(1)));
                        }
                    }
                }
            }
            return retVal.Count > 0 ? retVal : null;
        }
    }
}

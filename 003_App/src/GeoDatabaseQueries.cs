/*
 * Reads, writes and deletes polygons stored as rows that point to polyline records for their outer
 * shell and holes. LoadPolygons queries polygon rows and hole links for the given ids, loads the
 * referenced polylines through PolyLineStore and assembles Polygon objects. InsertPolygons works
 * the other way: it inserts series and polylines first, then the polygon and hole link rows inside
 * one transaction. FormatId puts ids into SQL text as invariant-culture strings.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

using LorroZo.Core.Geo.Geometry;
using LorroZo.Database;

public sealed class GeoDatabaseQueries {
	/// <summary>
	/// Returns null for a null database or a null or empty id list; otherwise each result pairs
	/// (polygon id, owner id) with its polygon.
	/// </summary>
	public static List<Tuple<Tuple<long, long>, Polygon>> LoadPolygons(SQLiteDatabase database, List<long> ids) {
		if (ids == null || ids.Count == 0 || database == null) {
			return null;
		}

		var records = new Dictionary<long, PolygonRecord>();

		using (var connection = new SQLiteConnection(database.dbConnection, true)) {
			connection.Open();

			// The first query yields a polygon id, an owner id and a shell line id per row; if a
			// polygon id repeats, the last row wins.
			using (var command = new SQLiteCommand(StringTable.Lookup(303908157) +
												   string.Join(StringTable.Lookup(303939802), ids.Select(FormatId)).TrimEnd(',') +
												   StringTable.Lookup(303950152), connection)) {
				using (var reader = command.ExecuteReader()) {
					while (reader.Read()) {
						long polygonId = reader.GetInt64(0);
						records[polygonId] = new PolygonRecord(polygonId, reader.GetInt64(1), reader.GetInt64(2));
					}
				}
			}

			// The second query yields pairs of polygon id and hole line id; links to polygons not
			// read by the first query are ignored.
			using (var command = new SQLiteCommand(StringTable.Lookup(303908228) +
												   string.Join(StringTable.Lookup(303939802), ids.Select(FormatId)).TrimEnd(',') +
												   StringTable.Lookup(303951837), connection)) {
				using (var reader = command.ExecuteReader()) {
					while (reader.Read()) {
						PolygonRecord record;
						records.TryGetValue(reader.GetInt64(0), out record);

						if (record != null) {
							record.HoleIds.Add(reader.GetInt64(1));
						}
					}
				}
			}

			var lineIds = new List<long>();

			foreach (var record in records.Values) {
				lineIds.Add(record.ShellId);
				lineIds.AddRange(record.HoleIds);
			}

			var lines = PolyLineStore.LoadPolyLines(database, lineIds);
			var linesById = new Dictionary<long, Tuple<long, PolyLine>>();

			foreach (var line in lines) {
				linesById[line.Item1.Item1] = new Tuple<long, PolyLine>(line.Item1.Item2, line.Item2);
			}

			var polygons = new List<Tuple<Tuple<long, long>, Polygon>>();

			foreach (var record in records.Values) {
				Tuple<long, PolyLine> shell;
				linesById.TryGetValue(record.ShellId, out shell);

				// Polygons whose shell polyline was not loaded are left out, and holes whose
				// polyline is missing are dropped from the rest.
				if (shell == null) {
					continue;
				}

				var holes = new List<PolyLine>();

				foreach (long holeId in record.HoleIds) {
					Tuple<long, PolyLine> hole;
					linesById.TryGetValue(holeId, out hole);

					if (hole != null) {
						holes.Add(hole.Item2);
					}
				}

				var polygon = new Polygon(shell.Item2, holes);
				polygons.Add(new Tuple<Tuple<long, long>, Polygon>(new Tuple<long, long>(record.PolygonId, record.OwnerId), polygon));
			}

			return polygons;
		}
	}

	public static Tuple<List<long>, List<long>> InsertPolygons(SQLiteDatabase database, IEnumerable<Polygon> polygons) {
		var polygonList = polygons as IList<Polygon> ?? polygons.ToList();

		// Lines are ordered as all shells in polygon order, then each polygon's holes in turn, so
		// lineIds[i] is polygon i's shell and holes start at index Count; for A with two holes and
		// B with one, the order is A shell, B shell, A hole, A hole, B hole.
		var lines = polygonList.Select(polygon => polygon.Shell).ToList();

		foreach (var polygon in polygonList) {
			lines.AddRange(polygon.Holes);
		}

		var seriesIds = SqliteSeriesStore.InsertAndGetIds(database, polygonList.Count);
		var lineIds = PolyLineStore.InsertPolyLines(database, lines).Item1.ToList();

		// Checks that one line id came back for every shell and hole before any polygon row is
		// written.
		if (lineIds.Count != polygonList.Count + polygonList.Sum(let => let.Holes.Count)) {
			throw new Exception(StringTable.Lookup(303907333));
		}

		using (var connection = new SQLiteConnection(database.dbConnection, true)) {
			connection.Open();

			var transaction = connection.BeginTransaction();

			// New polygon ids are taken to run consecutively from the last inserted id plus one,
			// and are at least 1; the returned ids are computed from this value, not read back.
			long firstId = Math.Max(0, database.LastInsertedID(StringTable.Lookup(303910486))) + 1;

			using (var command = connection.CreateCommand()) {
				command.CommandText = StringTable.Lookup(303907578);
				// The parameters are created once, and their values are replaced for each row
				// inserted.
				command.Parameters.AddWithValue(StringTable.Lookup(303935739), string.Empty);
				command.Parameters.AddWithValue(StringTable.Lookup(303907666), string.Empty);

				for (int i = 0; i < polygonList.Count; i++) {
					command.Parameters[StringTable.Lookup(303935739)].Value = seriesIds[i].ToString(CultureInfo.InvariantCulture);
					command.Parameters[StringTable.Lookup(303907666)].Value = lineIds[i].ToString(CultureInfo.InvariantCulture);
					command.ExecuteNonQuery();
				}
			}

			using (var command = connection.CreateCommand()) {
				command.CommandText = StringTable.Lookup(303907693);
				command.Parameters.AddWithValue(StringTable.Lookup(303907835), string.Empty);
				command.Parameters.AddWithValue(StringTable.Lookup(303907897), string.Empty);

				int holeIndex = 0;

				for (int i = 0; i < polygonList.Count; i++) {
					for (int j = 0; j < polygonList[i].Holes.Count; j++) {
						// Each hole row links polygon firstId + i to the next hole line id; in the
						// example above, A's holes use lineIds[2] and [3] and B's uses [4].
						command.Parameters[StringTable.Lookup(303907835)].Value = (firstId + i).ToString(CultureInfo.InvariantCulture);
						command.Parameters[StringTable.Lookup(303907897)].Value =
							lineIds[polygonList.Count + holeIndex++].ToString(CultureInfo.InvariantCulture);
						command.ExecuteNonQuery();
					}
				}
			}

			transaction.Commit();

			var polygonIds = new List<long>();

			for (long id = firstId; id < firstId + polygonList.Count; id++) {
				polygonIds.Add(id);
			}

			return new Tuple<List<long>, List<long>>(polygonIds, seriesIds);
		}
	}

	public static void DeletePolygon(SQLiteDatabase database, long id) {
		database.ExecuteNonQuery(StringTable.Lookup(303907727) + id.ToString(CultureInfo.InvariantCulture) + StringTable.Lookup(303950790), false);
	}

	public static void DeletePolygons(SQLiteDatabase database, IEnumerable<long> ids) {
		database.ExecuteNonQuery(StringTable.Lookup(303907769) +
								 string.Join(StringTable.Lookup(303939802), ids.Select(FormatId)).TrimEnd(',') +
								 StringTable.Lookup(303951837), false);
	}

	private static string FormatId(long id) {
		return id.ToString(CultureInfo.InvariantCulture);
	}

	private sealed class PolygonRecord {
		internal readonly long PolygonId;
		internal readonly long OwnerId;
		internal readonly long ShellId;
		internal readonly List<long> HoleIds;

		public PolygonRecord(long polygonId, long ownerId, long shellId) {
			PolygonId = polygonId;
			OwnerId = ownerId;
			ShellId = shellId;
			HoleIds = new List<long>();
		}
	}
}

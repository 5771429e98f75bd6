/*
 * Keeps cache entries in a FileDb file so they outlive the process, behind the ObjectCache API.
 * Each value is binary-serialized into a byte-array field, stored next to a string key and a UTC
 * DateTime expiry. The constructor opens the file, or replaces it with an empty one on any
 * failure, and purges records whose expiry has passed. Count, read and write failures go through
 * TryRepair, which reindexes or recreates the file, and then retry once. Most operations first
 * check that the database is open and return a default or do nothing otherwise; the file is closed
 * at process exit unless CloseDatabase ran first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using FileDbNs;

public sealed class FileObjectCache : ObjectCache
{
	private readonly string name;

	private readonly string filePath;

	/// <summary>
	/// The binder applies only when reading. Serialize never calls BindToType, so Set stores any
	/// serializable value, but Get can read back only the types the binder allows.
	/// </summary>
	private readonly BinaryFormatter formatter = new BinaryFormatter
	{
		Binder = new PlainValueBinder()
	};

	/// <summary>
	/// With AutoFlush off, Set and Remove changes are written out only by FlushDatabase, by
	/// RemoveMatching, by turning AutoFlush on, or when the file is closed.
	/// </summary>
	private readonly FileDb database = new FileDb
	{
		AutoFlush = false,
		AutoCleanThreshold = -1
	};

	/// <summary>
	/// Name and directory must be non-blank. The file path uses the trimmed name, while Name
	/// returns it untrimmed. For example, " orders " in a directory becomes the directory plus
	/// "orders", with a looked-up extension appended because the name has none.
	/// </summary>
	public FileObjectCache(string name, string directory)
	{
		if (string.IsNullOrWhiteSpace(name))
		{
			throw new ArgumentException(StringTable.Lookup(303953583));
		}
		if (string.IsNullOrWhiteSpace(directory))
		{
			throw new ArgumentException(StringTable.Lookup(303953767));
		}
		this.name = name;
		filePath = Path.Combine(directory, name.Trim());
		if (string.IsNullOrEmpty(Path.GetExtension(filePath)))
		{
			filePath += StringTable.Lookup(303953712);
		}
		// A missing file, a corrupt file or one lacking the DateTime field makes Open or
		// DeleteRecords throw; the catch then starts over with an empty file.
		try
		{
			database.Open(filePath, false);
			Trace.TraceInformation(StringTable.Lookup(303953871), database.NumRecords, filePath);
			// This purge is the only place expiry is enforced: Get and Contains ignore the stored
			// date, so an entry stays readable until the next construction.
			database.DeleteRecords(new FilterExpression(StringTable.Lookup(303953807), DateTime.UtcNow, EqualityEnum.LessThan));
			if (database.NumDeleted > 0)
			{
				Trace.TraceInformation(StringTable.Lookup(303953817), database.NumDeleted);
				database.Clean();
			}
		}
		catch
		{
			RecreateDatabase();
		}
		// If recreating failed too, the database stays closed, no exit handler is attached, and
		// every open check later in the class fails.
		if (database.IsOpen)
		{
			AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
		}
	}

	/// <summary>
	/// Deletes every record whose key field matches the prefix joined to a looked-up pattern under
	/// Like. It cleans and flushes at once, unlike Set. Exceptions here aren't caught.
	/// </summary>
	public void RemoveMatching(string prefix)
	{
		if (database?.IsOpen == true)
		{
			database.DeleteRecords(new FilterExpression(StringTable.Lookup(303952970), prefix + StringTable.Lookup(303952960), EqualityEnum.Like));
			if (database.NumDeleted > 0)
			{
				Trace.TraceInformation(string.Format(StringTable.Lookup(303952985), prefix, database.NumDeleted));
				database.Clean();
				database.Flush();
			}
		}
	}

	public bool GetAutoFlush()
	{
		return database.AutoFlush;
	}

	public void SetAutoFlush(bool value)
	{
		database.AutoFlush = value;
	}

	public int GetAutoCleanThreshold()
	{
		return database.AutoCleanThreshold;
	}

	public void SetAutoCleanThreshold(int value)
	{
		database.AutoCleanThreshold = value;
	}

	public override string Name => name;

	public override DefaultCacheCapabilities DefaultCacheCapabilities => DefaultCacheCapabilities.InMemoryProvider | DefaultCacheCapabilities.AbsoluteExpirations | DefaultCacheCapabilities.SlidingExpirations;

	public override object this[string key]
	{
		get
		{
			return Get(key);
		}
		set
		{
			Set(key, value, null);
		}
	}

	protected override IEnumerator<KeyValuePair<string, object>> GetEnumerator()
	{
		throw new NotSupportedException();
	}

	public override CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(IEnumerable<string> keys, string regionName = null)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Regions are rejected, and a closed database counts 0. The count can include expired records
	/// that the constructor hasn't purged yet. After a failed read, a repair that recreated the
	/// file makes the retry return 0.
	/// </summary>
	public override long GetCount(string regionName = null)
	{
		if (regionName != null)
		{
			throw new NotSupportedException(StringTable.Lookup(303952914));
		}
		long result = 0L;
		if (database?.IsOpen == true)
		{
			try
			{
				result = database.NumRecords;
				return result;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(StringTable.Lookup(303953103), ex.Message);
				if (TryRepair())
				{
					result = database.NumRecords;
				}
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Asks only for the byte-array field, so record[0] in Get is the serialized payload. A retry
	/// after repair that throws again reaches the caller.
	/// </summary>
	private Record GetRecord(string key)
	{
		Record result = null;
		if (database?.IsOpen == true)
		{
			try
			{
				result = database.GetRecordByKey(key, new string[1] { StringTable.Lookup(303953148) }, false);
				return result;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(StringTable.Lookup(303953032), key, ex.Message);
				if (TryRepair())
				{
					result = database.GetRecordByKey(key, new string[1] { StringTable.Lookup(303953148) }, false);
				}
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Only the record's existence is checked; nothing is deserialized. So Contains can be true
	/// while Get returns null, for instance for a value the binder rejects.
	/// </summary>
	public override bool Contains(string key, string regionName = null)
	{
		if (key == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(303953076));
		}
		if (regionName != null)
		{
			throw new NotSupportedException(StringTable.Lookup(303952914));
		}
		return GetRecord(key) != null;
	}

	/// <summary>
	/// Returns null for a missing key or a closed database. A payload that fails to deserialize is
	/// deleted, so the next Get or Contains sees nothing; a failure to delete is only traced.
	/// </summary>
	public override object Get(string key, string regionName = null)
	{
		if (key == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(303953076));
		}
		if (regionName != null)
		{
			throw new NotSupportedException(StringTable.Lookup(303952914));
		}
		object result = null;
		Record record = GetRecord(key);
		if (record != null)
		{
			try
			{
				using (MemoryStream serializationStream = new MemoryStream((byte[])record[0]))
				{
					result = formatter.Deserialize(serializationStream);
				}
				return result;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(StringTable.Lookup(303953250), key, ex.Message);
				try
				{
					database.DeleteRecordByKey(key);
					return result;
				}
				catch (Exception ex2)
				{
					Trace.TraceWarning(StringTable.Lookup(303953194), key, ex2.Message);
					return result;
				}
			}
		}
		return result;
	}

	public override CacheItem GetCacheItem(string key, string regionName = null)
	{
		object value = Get(key, regionName);
		if (value != null)
		{
			return new CacheItem(key, value);
		}
		return null;
	}

	/// <summary>
	/// Every requested key appears in the result, with null for the ones not found; a repeated key
	/// just overwrites the same entry.
	/// </summary>
	public override IDictionary<string, object> GetValues(IEnumerable<string> keys, string regionName = null)
	{
		if (regionName != null)
		{
			throw new NotSupportedException(StringTable.Lookup(303952914));
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		foreach (string item in keys)
		{
			dictionary[item] = Get(item);
		}
		return dictionary;
	}

	/// <summary>
	/// A closed database or a value that can't be serialized drops the write silently, apart from a
	/// trace.
	/// </summary>
	public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
	{
		if (key == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(303953076));
		}
		if (value == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(303953365));
		}
		if (regionName != null)
		{
			throw new NotSupportedException(StringTable.Lookup(303952914));
		}
		if (database?.IsOpen != true)
		{
			return;
		}
		byte[] data = null;
		try
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				formatter.Serialize(memoryStream, value);
				data = memoryStream.ToArray();
			}
		}
		catch (Exception ex)
		{
			Trace.TraceWarning(StringTable.Lookup(303953281), key, ex.Message);
		}
		if (data == null)
		{
			return;
		}
		// Absolute expiry wins over sliding. A sliding span becomes a fixed UTC time that is not
		// renewed on access: a 10-minute span set at 12:00 UTC is stored as 12:10. With no policy,
		// the entry never expires (DateTime.MaxValue).
		DateTime expiration = DateTime.MaxValue;
		if (policy != null && policy.AbsoluteExpiration != ObjectCache.InfiniteAbsoluteExpiration)
		{
			expiration = policy.AbsoluteExpiration.UtcDateTime;
		}
		else if (policy != null && policy.SlidingExpiration != ObjectCache.NoSlidingExpiration)
		{
			expiration = DateTime.UtcNow + policy.SlidingExpiration;
		}
		// A failed write is retried once, and only if the repair succeeds. Note that recreating
		// the file discards every other entry.
		try
		{
			WriteRecord(key, data, expiration);
		}
		catch (Exception ex2)
		{
			Trace.TraceWarning(StringTable.Lookup(303952459), key, ex2.Message);
			if (TryRepair())
			{
				WriteRecord(key, data, expiration);
			}
		}
	}

	public override void Set(CacheItem item, CacheItemPolicy policy)
	{
		Set(item.Key, item.Value, policy, item.RegionName);
	}

	public override void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
	{
		Set(key, value, new CacheItemPolicy
		{
			AbsoluteExpiration = absoluteExpiration
		}, regionName);
	}

	/// <summary>
	/// This is a check followed by a write, so it returns the existing value, or null after storing
	/// the new one. The region isn't forwarded because Get already threw for any non-null region.
	/// </summary>
	public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null)
	{
		object result = Get(key, regionName);
		if (result == null)
		{
			Set(key, value, policy);
		}
		return result;
	}

	public override CacheItem AddOrGetExisting(CacheItem item, CacheItemPolicy policy)
	{
		CacheItem cacheItem = GetCacheItem(item.Key, item.RegionName);
		if (cacheItem == null)
		{
			Set(item, policy);
		}
		return cacheItem;
	}

	public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
	{
		return AddOrGetExisting(key, value, new CacheItemPolicy
		{
			AbsoluteExpiration = absoluteExpiration
		}, regionName);
	}

	/// <summary>
	/// Deserializes before deleting, so the removed value can be returned. A value that can't be
	/// read is already deleted by Get, and the result is then null.
	/// </summary>
	public override object Remove(string key, string regionName = null)
	{
		object result = Get(key, regionName);
		if (result != null)
		{
			try
			{
				database?.DeleteRecordByKey(key);
				return result;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(StringTable.Lookup(303953194), key, ex.Message);
				return result;
			}
		}
		return result;
	}

	public void FlushDatabase()
	{
		try
		{
			if (database?.IsOpen == true)
			{
				database.Flush();
			}
		}
		catch (Exception ex)
		{
			Trace.TraceWarning(StringTable.Lookup(303952394), ex.Message);
		}
	}

	public void CleanDatabase()
	{
		try
		{
			if (database?.IsOpen == true)
			{
				database.Clean();
			}
		}
		catch (Exception ex)
		{
			Trace.TraceWarning(StringTable.Lookup(303952420), ex.Message);
		}
	}

	/// <summary>
	/// ProcessExit is unhooked only when a close actually happened. After closing, all open checks
	/// fail.
	/// </summary>
	public void CloseDatabase()
	{
		try
		{
			if (database?.IsOpen == true)
			{
				database.Close();
				AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
			}
		}
		catch (Exception ex)
		{
			Trace.TraceWarning(StringTable.Lookup(303952598), ex.Message);
		}
	}

	private void OnProcessExit(object sender, EventArgs args)
	{
		CloseDatabase();
	}

	/// <summary>
	/// Closes, deletes the file (or creates its directory if the file is missing) and builds the
	/// three-field schema used throughout: a string primary key, a byte array for the payload and a
	/// DateTime read by the purge. Every failure is swallowed, so the database may stay closed; the
	/// trace runs either way.
	/// </summary>
	private void RecreateDatabase()
	{
		try
		{
			if (database?.IsOpen == true)
			{
				database.Close();
			}
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
			else
			{
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			}
			database.Create(filePath, new Field[]
			{
				new Field(StringTable.Lookup(303952970), DataTypeEnum.String)
				{
					IsPrimaryKey = true
				},
				new Field(StringTable.Lookup(303953148), DataTypeEnum.Byte)
				{
					IsArray = true
				},
				new Field(StringTable.Lookup(303953807), DataTypeEnum.DateTime)
			});
			try
			{
				GrantEveryoneAccess(filePath);
			}
			catch (Exception)
			{
			}
		}
		catch (Exception)
		{
		}
		Trace.TraceInformation(StringTable.Lookup(303952512), filePath);
	}

	/// <summary>
	/// Reads the access list through DirectoryInfo, adds an allow rule giving full control to the
	/// well-known world SID with container and object inheritance, and writes the list back. It
	/// returns true or throws.
	/// </summary>
	public static bool GrantEveryoneAccess(string path)
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(path);
		DirectorySecurity accessControl = directoryInfo.GetAccessControl();
		accessControl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
		directoryInfo.SetAccessControl(accessControl);
		return true;
	}

	/// <summary>
	/// Tries a reindex first and falls back to recreating the file, which loses all entries.
	/// Callers use a true result to retry their operation once.
	/// </summary>
	private bool TryRepair()
	{
		try
		{
			database?.Reindex();
			return true;
		}
		catch (Exception ex)
		{
			Trace.TraceWarning(StringTable.Lookup(303952568), ex.Message);
			try
			{
				RecreateDatabase();
				return true;
			}
			catch (Exception ex2)
			{
				Trace.TraceWarning(StringTable.Lookup(303952744), filePath, ex2.Message);
				return false;
			}
		}
	}

	/// <summary>
	/// A lookup with an empty field list only tests whether the key exists. A new record gets the
	/// key added as a third value; an existing one has just its payload and expiry replaced.
	/// </summary>
	private void WriteRecord(string key, object data, DateTime expiration)
	{
		FieldValues fieldValues = new FieldValues(3);
		fieldValues.Add(StringTable.Lookup(303953148), data);
		fieldValues.Add(StringTable.Lookup(303953807), expiration);
		if (database?.GetRecordByKey(key, new string[0], false) == null)
		{
			fieldValues.Add(StringTable.Lookup(303952970), key);
			database?.AddRecord(fieldValues);
		}
		else
		{
			database?.UpdateRecordByKey(key, fieldValues);
		}
	}

	/// <summary>
	/// The cache file is shared with other accounts, so reading it builds only plain values:
	/// primitives, strings, decimals, dates and time spans, and arrays of these. Any other type
	/// fails the read, and Get drops the entry.
	/// </summary>
	private sealed class PlainValueBinder : SerializationBinder
	{
		/// <summary>
		/// Arrays are unwrapped one level only. For example, int[] checks int and passes, while
		/// string[][] checks string[] and is rejected. An unresolvable name yields null and is
		/// rejected too.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			Type valueType = (type != null && type.IsArray) ? type.GetElementType() : type;
			if (valueType == null || !(valueType.IsPrimitive || valueType == typeof(string) || valueType == typeof(decimal) || valueType == typeof(DateTime) || valueType == typeof(TimeSpan)))
			{
				throw new SerializationException("A cached value of type " + typeName + " is not read.");
			}
			return type;
		}
	}
}

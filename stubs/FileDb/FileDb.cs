// Stand-in for the FileDb embedded database: the members the App calls, over a small file-backed
// record store kept in memory and written to its file on Flush, Close or each change (AutoFlush).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace FileDbNs
{
    public enum DataTypeEnum { String, Byte, DateTime }

    public enum EqualityEnum { Equal, LessThan, Like }

    public sealed class Field
    {
        public Field(string name, DataTypeEnum dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        public DataTypeEnum DataType { get; }

        public bool IsPrimaryKey { get; set; }

        public bool IsArray { get; set; }
    }

    public sealed class FieldValues : Dictionary<string, object>
    {
        public FieldValues(int capacity) : base(capacity)
        {
        }
    }

    /// <summary>The values of the fields asked for, in the order asked.</summary>
    public sealed class Record
    {
        private readonly object[] values;

        internal Record(object[] values)
        {
            this.values = values;
        }

        public object this[int index] => values[index];
    }

    public sealed class FilterExpression
    {
        public FilterExpression(string fieldName, object searchVal, EqualityEnum equality)
        {
            FieldName = fieldName;
            SearchVal = searchVal;
            Equality = equality;
        }

        public string FieldName { get; }

        public object SearchVal { get; }

        public EqualityEnum Equality { get; }

        /// <summary>Like takes SQL wildcards: % for any run of characters, _ for one.</summary>
        internal bool IsMatch(object value)
        {
            switch (Equality)
            {
                case EqualityEnum.LessThan:
                    return value != null && ((IComparable)value).CompareTo(SearchVal) < 0;
                case EqualityEnum.Like:
                    string pattern = "^" + Regex.Escape(Convert.ToString(SearchVal)).Replace("%", ".*").Replace("_", ".") + "$";
                    return value != null && Regex.IsMatch(Convert.ToString(value), pattern, RegexOptions.Singleline);
                default:
                    return Equals(value, SearchVal);
            }
        }
    }

    public sealed class FileDb
    {
        private string path;
        private Field[] fields;
        private List<object[]> records = new List<object[]>();

        public bool AutoFlush { get; set; } = true;

        /// <summary>Kept for the callers; deleted records are dropped at once, so Clean has nothing to gather.</summary>
        public int AutoCleanThreshold { get; set; }

        public bool IsOpen { get; private set; }

        public int NumRecords => records.Count;

        /// <summary>Records deleted since the last Clean.</summary>
        public int NumDeleted { get; private set; }

        public void Create(string dbFileName, Field[] fields)
        {
            path = dbFileName;
            this.fields = fields;
            records = new List<object[]>();
            NumDeleted = 0;
            IsOpen = true;
            Write();
        }

        public void Open(string dbFileName, bool readOnly)
        {
            using (var reader = new BinaryReader(File.OpenRead(dbFileName)))
            {
                var read = new Field[reader.ReadInt32()];
                for (int i = 0; i < read.Length; i++)
                    read[i] = new Field(reader.ReadString(), (DataTypeEnum)reader.ReadInt32()) { IsPrimaryKey = reader.ReadBoolean(), IsArray = reader.ReadBoolean() };
                var rows = new List<object[]>();
                for (int n = reader.ReadInt32(); n > 0; n--)
                    rows.Add(read.Select(f => ReadValue(reader, f)).ToArray());
                fields = read;
                records = rows;
            }
            path = dbFileName;
            NumDeleted = 0;
            IsOpen = true;
        }

        public void Close()
        {
            Flush();
            IsOpen = false;
        }

        public void Flush()
        {
            Write();
        }

        public void Clean()
        {
            NumDeleted = 0;
            Changed();
        }

        public void Reindex()
        {
            Changed();
        }

        public int DeleteRecords(FilterExpression filter)
        {
            int column = IndexOf(filter.FieldName);
            int removed = records.RemoveAll(r => filter.IsMatch(r[column]));
            NumDeleted += removed;
            Changed();
            return removed;
        }

        public bool DeleteRecordByKey(object key)
        {
            object[] row = Find(key);
            if (row == null)
                return false;
            records.Remove(row);
            NumDeleted++;
            Changed();
            return true;
        }

        public Record GetRecordByKey(object key, string[] fieldList, bool includeIndex)
        {
            object[] row = Find(key);
            return row == null ? null : new Record(fieldList.Select(name => row[IndexOf(name)]).ToArray());
        }

        public void AddRecord(FieldValues values)
        {
            records.Add(fields.Select(f => values.TryGetValue(f.Name, out object v) ? v : null).ToArray());
            Changed();
        }

        public void UpdateRecordByKey(object key, FieldValues values)
        {
            object[] row = Find(key);
            foreach (var pair in values)
                row[IndexOf(pair.Key)] = pair.Value;
            Changed();
        }

        private object[] Find(object key)
        {
            int column = Array.FindIndex(fields, f => f.IsPrimaryKey);
            return records.FirstOrDefault(r => Equals(r[column], key));
        }

        private int IndexOf(string name)
        {
            int index = Array.FindIndex(fields, f => f.Name == name);
            if (index < 0)
                throw new ArgumentException("No field " + name);
            return index;
        }

        private void Changed()
        {
            if (AutoFlush)
                Write();
        }

        private void Write()
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(fields.Length);
                foreach (var f in fields)
                {
                    writer.Write(f.Name);
                    writer.Write((int)f.DataType);
                    writer.Write(f.IsPrimaryKey);
                    writer.Write(f.IsArray);
                }
                writer.Write(records.Count);
                foreach (var row in records)
                    for (int i = 0; i < fields.Length; i++)
                        WriteValue(writer, fields[i], row[i]);
            }
        }

        private static void WriteValue(BinaryWriter writer, Field field, object value)
        {
            writer.Write(value != null);
            if (value == null)
                return;
            if (field.DataType == DataTypeEnum.String)
                writer.Write((string)value);
            else if (field.DataType == DataTypeEnum.DateTime)
                writer.Write(((DateTime)value).ToBinary());
            else if (field.IsArray)
            {
                var bytes = (byte[])value;
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
            else
                writer.Write((byte)value);
        }

        private static object ReadValue(BinaryReader reader, Field field)
        {
            if (!reader.ReadBoolean())
                return null;
            if (field.DataType == DataTypeEnum.String)
                return reader.ReadString();
            if (field.DataType == DataTypeEnum.DateTime)
                return DateTime.FromBinary(reader.ReadInt64());
            if (field.IsArray)
                return reader.ReadBytes(reader.ReadInt32());
            return reader.ReadByte();
        }
    }
}

// Stands in for LumenWorks' CsvReader (the library is not served by any package registry): a
// reader of delimited records without headers. Fields may be quoted ("" inside quotes is one
// quote, a quoted field may span lines); unquoted fields are trimmed; empty lines and lines
// starting with '#' are skipped. FieldCount is the field count of the first record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public enum ParseErrorAction
    {
        AdvanceToNextLine,
        ThrowException
    }

    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByEmpty
    }

    public class CsvReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly char _delimiter;
        private List<string> _first;
        private List<string> _record;
        private int _fieldCount = -1;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, int bufferSize)
        {
            _reader = reader;
            _delimiter = delimiter;
        }

        public ParseErrorAction DefaultParseErrorAction { get; set; } = ParseErrorAction.ThrowException;

        public MissingFieldAction MissingFieldAction { get; set; } = MissingFieldAction.ParseError;

        public int FieldCount
        {
            get
            {
                if (_fieldCount < 0)
                {
                    _first = ReadRecord();
                    _fieldCount = _first == null ? 0 : _first.Count;
                }
                return _fieldCount;
            }
        }

        public string this[int field]
        {
            get
            {
                if (_record == null || field < 0 || field >= FieldCount)
                    throw new ArgumentOutOfRangeException(nameof(field));
                if (field < _record.Count)
                    return _record[field];
                if (MissingFieldAction == MissingFieldAction.ReplaceByEmpty)
                    return string.Empty;
                throw new IOException("missing field " + field);
            }
        }

        public bool ReadNextRecord()
        {
            if (FieldCount > 0 && _first != null)
            {
                _record = _first;
                _first = null;
                return true;
            }
            _record = ReadRecord();
            return _record != null;
        }

        // Reads one record, or null at the end; a record whose quotes don't close is skipped
        // (AdvanceToNextLine) or throws.
        private List<string> ReadRecord()
        {
            while (true)
            {
                string line = _reader.ReadLine();
                if (line == null)
                    return null;
                if (line.Trim().Length == 0 || line[0] == '#')
                    continue;
                List<string> fields = new List<string>();
                StringBuilder field = new StringBuilder();
                bool quoted = false, wasQuoted = false, broken = false;
                for (int i = 0; ; i++)
                {
                    if (i == line.Length)
                    {
                        if (!quoted)
                            break;
                        line = _reader.ReadLine();
                        if (line == null)
                        {
                            broken = true;
                            break;
                        }
                        field.Append('\n');
                        i = -1;
                        continue;
                    }
                    char c = line[i];
                    if (quoted)
                    {
                        if (c != '"')
                            field.Append(c);
                        else if (i + 1 < line.Length && line[i + 1] == '"')
                            field.Append(line[++i]);
                        else
                            quoted = false;
                    }
                    else if (c == '"' && field.ToString().Trim().Length == 0)
                    {
                        field.Clear();
                        quoted = wasQuoted = true;
                    }
                    else if (c == _delimiter)
                    {
                        fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
                        field.Clear();
                        wasQuoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                if (broken)
                {
                    if (DefaultParseErrorAction == ParseErrorAction.AdvanceToNextLine)
                        return null;
                    throw new IOException("a quoted field is not closed");
                }
                fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
                return fields;
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}

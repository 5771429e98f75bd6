/*
 * Reads a binary record file and exposes its records as a sequence. The constructor opens the file
 * once to read the header fields; each enumeration reopens the file, skips the header and parses
 * records with a reader chosen by file type.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class RecordFile : ProfileSourceBase
{
    private readonly string _path;
    private short _version;
    private bool _valid;

    private readonly short _fileType;
    private readonly int _fileHeaderSize;

    public RecordFile(string path)
    {
        _path = path;

        using (var fs = new BinaryReader(new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            // read header
            _fileType = fs.ReadInt16();
            var headerSize = fs.ReadInt16();
            // Type 1 files use a 10-byte header and all others 8; enumeration skips exactly this
            // many bytes.
            _fileHeaderSize = (_fileType == 1) ? 10 : 8;

            SetVersion(fs.ReadInt16());
            // The file counts as valid only when the fourth header field is zero.
            SetIsValid(fs.ReadInt16() == 0);

            fs.ReadInt16();
        }
    }

    public short GetCount()
    {
        return _version;
    }

    private void SetVersion(short version)
    {
        _version = version;
    }

    public bool GetIsValid()
    {
        return _valid;
    }

    private void SetIsValid(bool valid)
    {
        _valid = valid;
    }

    private RecordReaderBase GetCreatePing()
    {
        return _fileType == 1
            ? (RecordReaderBase)new BdPingVersion1(this)
            : new BinaryRecordParser();
    }

    public override IEnumerator<SonarRecord> GetEnumerator()
    {
        var p = GetCreatePing();

        using (var fs = new BinaryReader(new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            // skip the header
            fs.ReadBytes(_fileHeaderSize);

            while (fs.BaseStream.Position < fs.BaseStream.Length)
            {
                var ping = p.ReadRecord(fs, 0);
                
                // Progress is the percentage of bytes consumed, e.g. position 512 of 2048 gives
                // 25.
                ReportProgress((double)(100L * fs.BaseStream.Position) / fs.BaseStream.Length);
                // Null records still advance progress but are not yielded.
                if (ping == null) continue;

                yield return ping;
            }
        }
    }
}

/*
 * Reads one sonar record from a binary stream and includes a helper that maps the mouse cursor
 * into a WPF visual's coordinates. ReadRecord sets the record's byte length, then hands off to
 * ParseRecord. By default the length is the rest of the stream. If the parsed file's offset table
 * holds the record's absolute offset, that length is used instead. ParseRecord reads fixed
 * big-endian fields, scans forward for two marker tag bytes and builds the record from the header
 * values and the payload. The shared SoundSpeedSource supplies both the offset table and the sound
 * speed stored on every record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core;
using LorroZo.Core.Utils;
using LorroZo.Models;

public sealed class CursorHelper
{
    /// <summary>
    /// GetCursorPos writes the cursor position in screen pixels into the struct passed by
    /// reference.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
    private static extern bool GetCursorPos(ref ScreenPoint point);
    [DllImport("user32.dll", EntryPoint = "ScreenToClient")]
    private static extern bool ScreenToClient(IntPtr hWnd, ref ScreenPoint point);

    /// <summary>
    /// Two ints in declaration order, matching the point layout both imports fill by reference.
    /// </summary>
    private struct ScreenPoint { public int X; public int Y; }

    public CursorHelper() { }

    /// <summary>
    /// The screen position is read first, and PointFromScreen then maps it into the control's
    /// coordinate space. WPF throws from PointFromScreen when the visual is not attached to a
    /// presentation source.
    /// </summary>
    public static Point GetCursorInVisual(Visual control)
    {
        ScreenPoint mp;
        mp = default(ScreenPoint);
        GetCursorPos(ref mp);
        return control.PointFromScreen(new Point((double)mp.X, (double)mp.Y));
    }
}

internal sealed class SonarRecordReader : RecordReaderBase
{
    /// <summary>
    /// Supplies the known record lengths keyed by file offset and the sound speed copied into every
    /// parsed record.
    /// </summary>
    private SoundSpeedSource m_soundSpeedSource;

    internal SonarRecordReader(SoundSpeedSource soundSpeedSource)
    {
        m_soundSpeedSource = soundSpeedSource;
    }

    /// <summary>
    /// offset is added to the stream position so the lookup key is the record's position in the
    /// whole file. Example: offset 1000 and position 24 give key 1024; if the table maps 1024 to
    /// 512, recordLength is 512 and recordEnd is 536.
    /// </summary>
    internal override SonarRecord ReadRecord(BinaryReader reader, long offset = 0L)
    {
        var recordOffset = offset + reader.BaseStream.Position;
        var recordLength = reader.BaseStream.Length - reader.BaseStream.Position;
        long knownLength;
        if (m_soundSpeedSource.GetParsedFile() != null && m_soundSpeedSource.GetParsedFile().GetOffsets().TryGetValue(recordOffset, out knownLength))
            recordLength = knownLength;
        var recordEnd = reader.BaseStream.Position + recordLength;
        SonarRecord result;
        try
        {
            result = ParseRecord(reader, recordLength);
        }
        catch (Exception)
        {
            // Any parse failure, including an unknown transducer or an oversize payload, skips the
            // rest of the record so the next read starts at the following record.
            reader.ReadBytes((int)(recordEnd - reader.BaseStream.Position));
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Every multi-byte integer is byte-swapped after reading. Single bytes read between fields are
    /// discarded, and so are the fields read without being kept. length bounds the two tag scans
    /// and the payload.
    /// </summary>
    internal SonarRecord ParseRecord(BinaryReader reader, long length)
    {
        var start = reader.BaseStream.Position;
        reader.ReadBytes(4);
        reader.ReadByte();
        reader.ReadBytes(4);
        reader.ReadByte();
        var channel = TypeExtensions.swap_bytes(reader.ReadInt32());
        reader.ReadByte();
        // Longitude and latitude are stored as Mercator integers and converted to degrees here.
        var longitude = WebMercator.MercatorUnitsToDegrees(TypeExtensions.swap_bytes(reader.ReadInt32()));
        reader.ReadByte();
        var latitude = WebMercator.MercatorYToGeodeticLatitude(TypeExtensions.swap_bytes(reader.ReadInt32()));
        reader.ReadByte();
        TypeExtensions.swap_bytes(reader.ReadInt16());
        MathUtils.to_radians(TypeExtensions.swap_bytes(reader.ReadInt16()) / 10.0);
        reader.ReadByte();
        TypeExtensions.swap_bytes(reader.ReadInt16());
        var range = TypeExtensions.swap_bytes(reader.ReadInt16());
        var tag = reader.ReadByte();
        // A tag byte of 134 means four more bytes and one byte sit before the depth, and they are
        // skipped.
        if (tag == 134)
        {
            reader.ReadBytes(4);
            reader.ReadByte();
        }
        // Depth is held in tenths and divided by 10 when stored. For example, 153 becomes 15.3.
        var depth = TypeExtensions.swap_bytes(reader.ReadInt32());
        tag = reader.ReadByte();
        // Skips up to four bytes at a time until a tag of 80, never past length. With length 100
        // and 98 bytes consumed, only 2 are read. Once length bytes are consumed it returns null,
        // leaving the stream at the record's end.
        while (tag != 80)
        {
            reader.ReadBytes(Math.Min(4, (int)(length - (reader.BaseStream.Position - start))));
            if (reader.BaseStream.Position - start >= length)
                return null;
            tag = reader.ReadByte();
        }
        var transducer = reader.ReadByte();
        var sonarType = eSonarType.LowranceSecondary;
        // Transducer values 0 to 4 each select one of five sonar types. Any other value throws,
        // and ReadRecord turns that into a skipped record.
        switch (transducer)
        {
            case 0:
                sonarType = eSonarType.LowrancePrimary;
                break;
            case 1:
                sonarType = eSonarType.LowranceSecondary;
                break;
            case 2:
                sonarType = eSonarType.LowranceSIPort;
                break;
            case 3:
                sonarType = eSonarType.LowranceSIStarboard;
                break;
            case 4:
                sonarType = eSonarType.LowranceDownscan;
                break;
            default:
                throw new Exception(string.Format("Unknown Transducer Type - {0} ", transducer));
        }
        reader.ReadByte();
        reader.ReadBytes(1);
        reader.ReadByte();
        var pingIndex = TypeExtensions.swap_bytes(reader.ReadInt32());
        reader.ReadByte();
        reader.ReadBytes(1);
        reader.ReadByte();
        reader.ReadBytes(1);
        reader.ReadByte();
        reader.ReadBytes(4);
        reader.ReadByte();
        reader.ReadBytes(1);
        reader.ReadByte();
        reader.ReadBytes(1);
        tag = reader.ReadByte();
        // Same bounded scan as above, this time for a tag of 160 that precedes the payload length.
        while (tag != 160)
        {
            reader.ReadBytes(Math.Min(4, (int)(length - (reader.BaseStream.Position - start))));
            if (reader.BaseStream.Position - start >= length)
                return null;
            tag = reader.ReadByte();
        }
        var dataLength = TypeExtensions.swap_bytes(reader.ReadInt32());
        reader.ReadByte();
        // headerLength counts every byte from the record start through the byte after the payload
        // length. Example: with length 500, header 60 and data 450, the total of 510 exceeds 500
        // and the record is rejected. A negative dataLength makes ReadBytes throw into the same
        // catch.
        var headerLength = reader.BaseStream.Position - start;
        if (headerLength + dataLength > length)
        {
            throw new Exception("Error trying to read datagram of size");
        }
        var data = reader.ReadBytes(dataLength);
        // Width is the payload size and height is the header size. The timestamp is the stream
        // position where the record started. The record is valid only with a non-empty payload.
        // UpdateScale is called last, after every field is set.
        var record = new ScaleAxis();
        record.SetPingIndex(pingIndex);
        record.SetRawValue(m_soundSpeedSource.GetSoundSpeed());
        record.SetTimestamp(start);
        record.SetLatitude(latitude);
        record.SetLongitude(longitude);
        record.SetDepth(depth / 10.0);
        record.SetChannel(channel);
        record.SetRawData(data);
        record.SetWidth(dataLength);
        record.SetHeight((int)headerLength);
        record.SetHeading(0.0);
        record.SetIsValid(dataLength > 0);
        record.SetIsReversed(true);
        record.SetRange(range);
        record.SetSonarType(sonarType);
        record.UpdateScale(true);
        return record;
    }
}

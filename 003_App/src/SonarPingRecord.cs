/*
 * Parses one sonar sample record from a binary stream and holds its navigation values and a row of
 * 8-bit samples. TryRead either reads a full header, skipping fixed-size spans between the fields
 * it keeps, or, for a continuation, copies most of those fields from the previous record. Both
 * paths then read a sub-header with gain and sample count, followed by the samples. Record times
 * are made relative to the first header read, through day and time values kept in static fields on
 * SonarFileReader. GetData turns the samples into one byte each and reverses the row for the
 * XTFSIPort type. Any exception while reading makes TryRead return false and leaves the record
 * invalid.
 */
using System;
using System.IO;

public sealed class SonarPingRecord
{
  readonly LorroZo.Core.eSonarType _type;
  short _channel;
  double _altitude;
  float _slantRange;
  float _depth;
  int time;
  double _latitude;
  double _longitude;
  float _bearing;
  float _heightOffset;

  byte[] _data;
  int _sampleBits;
  int _coordinateMode;

  long _startPos;
  int _packetLength;
  int _dataSize;

  bool ValidPacket;

  float _gain;

  public long GetTimestampTicks()
  {
    // Returns the stream position where the header started, as saved by SetStartPos.
    return _startPos;
  }
  void SetStartPos(long a)
  {
    _startPos = a;
  }

  public int GetHeaderLength()
  {
    return _packetLength;
  }

  void SetHeaderLength(int a)
  {
    _packetLength = a;
  }

  public int GetSampleCount()
  {
    return _dataSize;
  }

  void SetSampleCount(int a)
  {
    _dataSize = a;
  }

  public float GetGainValue()
  {
    return _gain;
  }

  public void SetGainValue(float s)
  {
    _gain = s;
  }

  internal SonarPingRecord(
    LorroZo.Core.eSonarType a,
    short c,
    int s,
    int v)
  {
    _type = a;
    _channel = c;
    _sampleBits = s;
    _coordinateMode = v;
  }

  public bool TryRead(BinaryReader br, bool GetHeader, SonarPingRecord prevPacket, LorroZo.Core.eSonarType type)
  {
    try
    {
      ValidPacket = false;

      if (GetHeader)
      {
        SetStartPos(br.BaseStream.Position);

        br.ReadUInt16();

        var id = br.ReadByte();
        br.ReadByte();
        br.ReadInt16();
        br.ReadBytes(4);

        SetHeaderLength(br.ReadInt32());

        // The six reads above take 14 bytes, so skipping the header length minus 14 passes over
        // the rest of a record whose id is non-zero.
        if (id != 0)
        {
          br.ReadBytes(GetHeaderLength() - 14);
          return false;
        }

        br.ReadInt16();  //Number of Subpackets
        br.ReadByte();
        br.ReadByte();

        byte hour = br.ReadByte();
        byte min = br.ReadByte();
        byte sec = br.ReadByte();
        byte ms = br.ReadByte();
        int day = br.ReadInt16();
        // The last byte counts hundredths, and the sum is multiplied by 10 to give milliseconds.
        // For 01:02:03 and 45, ((62 × 60 + 3) × 100 + 45) × 10 = 3,723,450.
        long ticks = (((hour * 60 + min) * 60 + sec) * 100 + ms) * 10;

        // The first header seen anywhere sets the base day and time, and its own time is 0. Later
        // headers add 86,400,000 ms for each day of difference to the difference in time of day.
        if (SonarFileReader.lastRecordIndex < 0)
        {
          SonarFileReader.lastRecordIndex = day;
          SonarFileReader.lastRecordTicks = ticks;
          ticks = 0;
        }
        else ticks = (day - SonarFileReader.lastRecordIndex) * 24 * 60 * 60 * 1000 + (ticks - SonarFileReader.lastRecordTicks);
        time = (int)ticks;

        br.ReadBytes(4);

        br.ReadInt32();                      //Ping number
        _altitude = br.ReadSingle();

        br.ReadBytes(28);
        _slantRange = br.ReadSingle();
        br.ReadBytes(76);

        br.ReadInt16();
        br.ReadBytes(6);

        _bearing = br.ReadSingle();

        br.ReadBytes(4);
        _latitude = br.ReadDouble();
        _longitude = br.ReadDouble();

        // In mode 0 the stored values are Mercator coordinates; they are truncated to whole
        // numbers before conversion.
        if (_coordinateMode == 0)
        {
          _latitude = MercatorConverter.YToLatitude((long)_latitude);
          _longitude = MercatorConverter.XToLongitude((long)_longitude);
        }

        br.ReadBytes(20);
        _depth = br.ReadSingle() * 10;

        br.ReadBytes(12);
        _heightOffset = br.ReadSingle();

        br.ReadBytes(40);
      }
      else
      {
        // A continuation takes the start position, length, time, slant range, bearing, position,
        // depth and height offset from the previous record; altitude is not copied.
        SetStartPos(prevPacket.GetTimestampTicks());
        SetHeaderLength(prevPacket.GetHeaderLength());
        time = prevPacket.time;
        _slantRange = prevPacket._slantRange;

        _bearing = prevPacket._bearing;

        _latitude = prevPacket._latitude;
        _longitude = prevPacket._longitude;
        _depth = prevPacket._depth;
        _heightOffset = prevPacket._heightOffset;
      }

      br.ReadUInt16();        //info id
      br.ReadBytes(2);

      SetGainValue(br.ReadSingle());
      br.ReadSingle();
      br.ReadBytes(30);

      SetSampleCount(br.ReadInt32());  //SubpacketSize

      br.ReadBytes(18);

      // A count of zero or less ends the read without samples and leaves the record invalid.
      if (GetSampleCount() <= 0)
      {
        return false;
      }

      // The sample bytes are read as count times bytes per sample, and the row is reversed only
      // for the XTFSIPort type.
      _data = GetData(br.ReadBytes(GetSampleCount() * _sampleBits), _sampleBits, GetSampleCount(), type == LorroZo.Core.eSonarType.XTFSIPort);

    }
    catch (Exception)
    {
      return false;
    }
    ValidPacket = true;

    return true;
  }

  byte[] ReverseBytes(byte[] sensorData)
  {
    if (sensorData == null || sensorData.Length == 0)
    {
      return null;
    }

    var result = new byte[sensorData.Length];
    for (var i = 0; i < sensorData.Length; i++)
    {
      result[sensorData.Length - i - 1] = sensorData[i];
    }

    return result;
  }

  byte[] GetData(byte[] data, int sample_bits, int samplecount, bool reverse)
  {
    // A short read at the end of the stream fails this length check, and TryRead catches the
    // exception that follows.
    if (data.Length != sample_bits * samplecount)
    {
      throw new Exception("SensorData1::GetData(): Reading data buffer size does not match sample count (" + samplecount + ") and bits per sample (" + sample_bits + ")");
    }
    else if (sample_bits == 1)
    {
      if (!reverse)
      {
        return data;
      }

      return ReverseBytes(data);
    }
    else if (sample_bits == 2)
    {
      // Block copying reads each byte pair as a ushort in machine byte order.
      var shortData = new ushort[(int)System.Math.Ceiling(data.Length / 2d)];
      System.Buffer.BlockCopy(data, 0, shortData, 0, data.Length);

      var values = new byte[samplecount];
      var max = 0;
      var min = 0xFFFF;
      foreach (var s in shortData)
      {
        max = System.Math.Max((int)s, max);
        min = System.Math.Min((int)s, min);
      }

      // Values are stretched between the row's minimum and maximum. With samples from 100 to 300,
      // a sample of 200 becomes (100 / 200) × 255 = 127 after truncation.
      float range = max - min;
      for (var i = 0; i < shortData.Length; i++)
      {
        values[i] = (byte)((shortData[i] - min) / range * 0xFF);
      }

      if (!reverse)
      {
        return values;
      }

      return ReverseBytes(values);
    }
    else
    {
      throw new Exception("SensorData1::GetData(): Sample bits is unknown (" + sample_bits + ")");
    }
  }

  public bool IsValid()
  {
    return ValidPacket;
  }

  internal float GetSlantRange()
  {
    return _slantRange;
  }

  /// <summary>
  /// Returns the sonar type given to the constructor, while GetRecordType returns the separate
  /// short channel value.
  /// </summary>
  public LorroZo.Core.eSonarType Channel { get { return _type; } }
  public short GetRecordType()
  {
    return _channel;
  }

  public double GetAltitude()
  {
    return _altitude;
  }

  public double Depth { get { return _depth; } }
  public int GetTimeOffsetMs()
  {
    return time;
  }

  public double GetLongitude()
  {
    return _longitude;
  }

  public double GetLatitude()
  {
    return _latitude;
  }

  internal float GetBearing()
  {
    return _bearing;
  }

  internal float GetHeightOffset()
  {
    return _heightOffset;
  }

  internal byte[] GetSamples()
  {
    return _data;
  }
}

/*
 * Reads one packed sonar record, made of a fixed header, sampleCount sample bytes and one trailing
 * byte, into a RangeScale record. A read failure or an unknown channel code gives null. Positions
 * are stored as signed degrees-and-minutes values and converted to decimal degrees. Heading is in
 * tenths of a degree, and distances, range and depth are divided by 100.
 */
using System;
using System.IO;
using LorroZo.Core;
using LorroZo.Core.Utils;

public sealed class SonarRecordReader3 : RecordReaderBase
{
    /// <summary>
    /// Splits a ddmm.mmmm value into whole degrees and minutes while keeping the sign. For -4530.0,
    /// integer division gives 45 degrees, the 30 minutes give 0.5, and the result is -45.5.
    /// </summary>
    private static double NmeaToDegrees(double value)
    {
        int sign = Math.Sign(value);
        double absolute = Math.Abs(value);
        int degrees = (int)absolute / 100;
        double minutes = (absolute - degrees * 100) / 60d;
        return (degrees + minutes) * sign;
    }

    /// <summary>
    /// Channel codes 0 and 4 both map to the primary type. Any other code throws, and ReadRecord's
    /// catch turns that into a null record.
    /// </summary>
    private eSonarType ToSonarType(byte channel)
    {
        switch (channel)
        {
            case 0:
                return eSonarType.LowrancePrimary;
            case 1:
                return eSonarType.LowranceSecondary;
            case 2:
                return eSonarType.LowranceDownscan;
            case 3:
                return eSonarType.LowranceSIBoth;
            case 4:
                return eSonarType.LowrancePrimary;
            default:
                throw new Exception(string.Format(StringTable.Lookup(303944698), channel));
        }
    }

    /// <summary>
    /// Fields are read in fixed order from the current position, so the reader must sit at a record
    /// start.
    /// </summary>
    internal override SonarRecord ReadRecord(BinaryReader reader, long offset = 0L)
    {
        try
        {
            reader.ReadBytes(3);
            reader.ReadByte();
            byte pingIndex = reader.ReadByte();
            byte channel = reader.ReadByte();
            reader.ReadUInt32();
            uint channelNumber = reader.ReadUInt32();
            uint startDistance = reader.ReadUInt32();
            uint endDistance = reader.ReadUInt32();
            ushort sampleCount = reader.ReadUInt16();
            double latitude = NmeaToDegrees(reader.ReadDouble());
            double longitude = NmeaToDegrees(reader.ReadDouble());
            reader.ReadUInt32();
            ushort heading = reader.ReadUInt16();
            ushort range = reader.ReadUInt16();
            reader.ReadInt16();
            reader.ReadUInt16();
            reader.ReadInt16();
            uint depth = reader.ReadUInt32();
            // One more byte after the samples is consumed, leaving the stream past the whole
            // record.
            byte[] data = reader.ReadBytes(sampleCount);
            reader.ReadByte();

            var record = new RangeScale(ToSonarType(channel));
            record.SetPingIndex(pingIndex);
            record.SetLatitude(latitude);
            record.SetLongitude(longitude);
            // Tenths of a degree become degrees and then radians: 1800 becomes 180 degrees, which
            // is π.
            record.SetHeading(MathUtils.to_radians(heading / 10d));
            record.SetDepth(depth / 100d);
            record.SetChannel((int)channelNumber);
            record.SetRawData(data);
            record.SetBearing(startDistance / 100d);
            record.SetDistance(endDistance / 100d);
            record.SetWidth(sampleCount);
            record.SetSonarType(ToSonarType(channel));
            record.SetIsValid(true);
            record.SetRange(range / 100d);
            record.SetIsReversed(true);
            record.UpdateScale(true);
            return record;
        }
        catch (Exception)
        {
            return null;
        }
    }
}

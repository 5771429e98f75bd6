/*
 * Parses one fixed-layout binary sonar record into a RangeScale record. It returns null when the
 * record's stored offset disagrees with its stream position, when the sonar type code is above 5,
 * or when any read throws. Distances and depth are read in feet and converted to centimetres, and
 * coordinates come from Mercator-projected integers.
 */
using System;
using System.IO;
using LorroZo.Core;
using LorroZo.Core.Utils;

public sealed class BinaryRecordParser : RecordReaderBase
{
    internal override SonarRecord ReadRecord(BinaryReader reader, long offset = 0L)
    {
        try
        {
            long position = reader.BaseStream.Position;
            int recordOffset = reader.ReadInt32();
            // The first field holds the record's own absolute offset, and the current position
            // plus the caller's offset must match it; a stored zero is always accepted. With
            // position 100 and offset 0, a stored 100 passes and a stored 96 returns null.
            if (position + offset != recordOffset && recordOffset != 0)
            {
                return null;
            }

            reader.ReadBytes(24);
            short recordLength = reader.ReadInt16();
            reader.ReadInt16();
            byte sonarType = reader.ReadByte();

            if (sonarType > 5)
            {
                // For an unsupported type, the rest of the record is skipped so the stream stays
                // aligned. The bytes already consumed are subtracted from recordLength, and the
                // result is clamped at zero.
                long remaining = recordLength - (reader.BaseStream.Position - position);
                reader.ReadBytes(Math.Max(0, (int)remaining));
                return null;
            }

            float startDistance = 0f;
            reader.ReadByte();
            short sampleCount = reader.ReadInt16();
            reader.ReadUInt32();
            reader.ReadBytes(4);
            float endDistance = UnitsConversion.feet_to_cm(reader.ReadSingle());
            reader.ReadBytes(16);
            float depth = UnitsConversion.feet_to_cm(reader.ReadSingle());
            reader.ReadBytes(32);
            reader.ReadSingle();
            reader.ReadSingle();
            double longitude = MercatorConverter.XToLongitude(reader.ReadInt32());
            double latitude = MercatorConverter.YToLatitude(reader.ReadInt32());
            reader.ReadBytes(24);
            uint channel = reader.ReadUInt32();

            // Whatever header is left beyond the samples is skipped, so the last sampleCount bytes
            // of the record are read as data. With recordLength 300, 120 bytes consumed and 100
            // samples, 80 bytes are skipped.
            long headerRemaining = recordLength - (reader.BaseStream.Position - position);
            if (headerRemaining > sampleCount)
            {
                reader.ReadBytes((int)(headerRemaining - sampleCount));
            }
            byte[] data = reader.ReadBytes(sampleCount);

            var record = new RangeScale((eSonarType)sonarType);
            record.SetLatitude(latitude);
            record.SetLongitude(longitude);
            record.SetHeading(0d);
            // Depth and end distance were converted to centimetres, so dividing by 100 stores
            // metres. startDistance stays 0, so the bearing is always 0.
            record.SetDepth(depth / 100d);
            record.SetChannel((int)channel);
            record.SetRawData(data);
            record.SetBearing(startDistance / 100d);
            record.SetDistance(endDistance / 100d);
            // The record's starting stream position is stored as its timestamp.
            record.SetTimestamp(position);
            record.SetWidth(sampleCount);
            record.SetHeight(144);
            record.SetSonarType((eSonarType)sonarType);
            record.SetIsValid(true);
            record.SetRange(0d);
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

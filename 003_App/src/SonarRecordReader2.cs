/*
 * Reads one sonar record from a binary stream into a RangeScale item. First it checks a leading
 * marker against the record's position. Then it reads a fixed-layout header: limits and depth are
 * stored in feet, converted to centimetres and later to metres, and Mercator x/y become longitude
 * and latitude, optionally swapped. Last comes the data payload. It returns null for a bad marker,
 * a sonar type out of range, a negative data length or any exception. In the type and length cases
 * it first skips the rest of the record, so the next read starts at the following record.
 */
using LorroZo.Core.Utils;
using System;
using System.IO;

internal sealed class SonarRecordReader2 : RecordReaderBase
{
    private bool toggleChannels;
    internal SonarRecordReader2(bool ForceToggleChannels) { this.toggleChannels = ForceToggleChannels; }

    internal override SonarRecord ReadRecord(BinaryReader biread, long offset = 0)
    {
        try
        {
            long position = biread.BaseStream.Position;
            int marker = biread.ReadInt32();
            int x, y;

            // The first int must equal the record's absolute position. For example, a record at
            // stream position 1000 with offset 0 must start with 1000. If it doesn't match, both
            // this int and the next one must be 0.
            bool flag = (position + offset == marker);
            if (!flag && marker != 0)
            {
                return null;
            }

            marker = biread.ReadInt32();
            if (!flag && marker != 0)
            {
                return null;
            }
            biread.ReadBytes(20);
            short recordLength = biread.ReadInt16();
            biread.ReadInt16();
            short sonarType = biread.ReadInt16();
            // Only types 0 through 5 are accepted. Otherwise the rest of the record is skipped:
            // with recordLength 200 and the 34 bytes read so far, 166 bytes are skipped.
            if (sonarType < 0 || sonarType > 5)
            {
                long skipLength = (recordLength - (biread.BaseStream.Position - position));
                biread.ReadBytes(Math.Max(0, (int)skipLength));
                return null;
            }
            short dataLength = biread.ReadInt16();
            biread.ReadInt32();
            // These values are stored in feet. The conversion gives centimetres, and dividing by
            // 100 when the item is filled gives metres.
            float lowerLimit = (float)UnitsConversion.feet_to_cm(biread.ReadSingle());
            float upperLimit = (float)UnitsConversion.feet_to_cm(biread.ReadSingle());
            biread.ReadBytes(5);
            byte pingIndex = biread.ReadByte();
            biread.ReadBytes(10);
            float depth = (float)UnitsConversion.feet_to_cm(biread.ReadSingle());
            biread.ReadBytes(32);
            float range = biread.ReadSingle();
            biread.ReadSingle();
            x = biread.ReadInt32();
            y = biread.ReadInt32();
            // When channel toggling is forced, x and y swap before conversion, so each value is
            // converted as the other coordinate.
            if (toggleChannels)
            {
                int swap = y;
                y = x;
                x = swap;
            }
            double longitude = MercatorConverter.XToLongitude(x);
            double latitude = MercatorConverter.YToLatitude(y);
            range = biread.ReadSingle();
            biread.ReadSingle();
            biread.ReadSingle();
            float heading = biread.ReadSingle();
            biread.ReadBytes(8);
            int channel = biread.ReadInt32();
            // All fields up to here add up to 144 bytes, which is then stored on the item through
            // SetHeight.
            int headerLength = (int)(biread.BaseStream.Position - position);
            if (dataLength < 0)
            {
                long skipLength = (recordLength - (biread.BaseStream.Position - position));
                biread.ReadBytes((int)skipLength);
                return null;
            }
            byte[] source = biread.ReadBytes(dataLength);
            RangeScale item = new RangeScale((LorroZo.Core.eSonarType)sonarType);
            item.SetPingIndex(pingIndex);
            item.SetLatitude(latitude);
            item.SetLongitude(longitude);
            item.SetHeading(heading);
            item.SetDepth((double)depth / 100.0);
            item.SetChannel(channel);
            item.SetRawData(source);
            item.SetBearing((double)lowerLimit / 100.0);
            item.SetDistance((double)upperLimit / 100.0);
            // The record's stream position, without the offset, is stored as its timestamp.
            item.SetTimestamp(position);
            item.SetWidth(dataLength);
            item.SetHeight(headerLength);
            item.SetSonarType((LorroZo.Core.eSonarType)sonarType);
            item.SetIsValid(true);
            item.SetRange(range);
            item.SetIsReversed(true);
            item.UpdateScale(true);
            return item;
        }
        catch (Exception)
        {
            return null;
        }
    }
}

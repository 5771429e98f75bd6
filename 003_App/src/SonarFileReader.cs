/*
 * Reads a binary sonar file and yields one RangeScale record per valid ping. Enumeration skips the
 * file header, builds a SonarPingRecord per channel, then reads pings in channel order, reusing
 * each channel's object for every ping on that channel. The reader is opened per enumeration and
 * closed in the finally block, which also runs when a caller stops enumerating early.
 */
using LorroZo.Core;
using System.Collections.Generic;
using System.IO;

public sealed class SonarFileReader : ProfileSourceBase
{
    private string path;
    private int _MaxSamples;

    public SonarFileReader(string path)
    {
        this.path = path;
    }

    public static long lastRecordTicks = -1L;
    public static int lastRecordIndex = -1;

    public SonarRecord ReadRecord(Dictionary<int, SonarPingRecord> infoMap, int key,
        BinaryReader reader)
    {
        // The same per-channel object is refilled on each read, and channel 0's entry is passed
        // along with every read.
        var pingRecord = infoMap[key];
        pingRecord.TryRead(reader, key == 0, infoMap[0], infoMap[key].Channel);
        if (pingRecord.IsValid())
        {
            var record = new RangeScale(pingRecord.Channel);
            record.SetLatitude(pingRecord.GetLatitude());
            record.SetLongitude(pingRecord.GetLongitude());
            record.SetHeading(pingRecord.GetHeightOffset());
            // Stored depth is divided by 100, so 1234 becomes 12.34.
            record.SetDepth(pingRecord.Depth / 100D);
            record.SetChannel(pingRecord.GetTimeOffsetMs());
            record.SetRawData(pingRecord.GetSamples());
            record.SetTimestamp(pingRecord.GetTimestampTicks());
            record.SetWidth(pingRecord.GetSampleCount());
            record.SetHeight(pingRecord.GetHeaderLength());
            record.SetSonarType(pingRecord.Channel);
            record.SetIsValid(true);
            record.SetRange(pingRecord.GetBearing());
            record.SetIsReversed(true);
            record.SetDistance(pingRecord.GetGainValue());
            return record;
        }
        // An invalid ping yields null, which makes the enumerator restart its channel count at 0.
        return null;
    }

    public override IEnumerator<SonarRecord> GetEnumerator()
    {
        var reader = new BinaryReader(new FileStream(path, FileMode.Open,
            FileAccess.Read, FileShare.Read));
        try
        {
            reader.ReadByte();
            reader.ReadByte();
            reader.ReadChars(8);
            reader.ReadBytes(24);
            reader.ReadInt16();
            reader.ReadChars(64);
            reader.ReadChars(64);
            var coordinateMode = reader.ReadInt16();
            short channelCount = reader.ReadInt16();
            // Header fields read so far total 168 bytes; these 88 bring the header to 256.
            reader.ReadBytes(88);
            Dictionary<int, SonarPingRecord> infoMap = new Dictionary<int, SonarPingRecord>();
            for (int index = 0; index < (int)channelCount; ++index)
            {
                byte channelNumber = reader.ReadByte();
                eSonarType type = eSonarType.XTFPrimary;
                if (channelNumber == 1)
                    type = eSonarType.XTFSIPort;
                else if (channelNumber == 2)
                    type = eSonarType.XTFSIStarboard;
                reader.ReadBytes(5);
                int max = (int)reader.ReadInt16();
                infoMap[index] = new SonarPingRecord(type, channelNumber, max, (int)coordinateMode);
                reader.ReadBytes(4);
                reader.ReadChars(16);
                reader.ReadBytes(4);
                reader.ReadSingle();
                // Each channel entry spans 1 + 5 + 2 + 4 + 16 + 4 + 4 + 92 = 128 bytes.
                reader.ReadBytes(92);
            }
            if ((int)channelCount < 6)
                reader.ReadBytes((6 - (int)channelCount) * 128);

            int channel = 0;
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var result = ReadRecord(infoMap, channel, reader);
                if (result != null)
                {
                    channel++;
                    if (channel >= channelCount)
                    {
                        channel = 0;

                        // After the last channel, the stream jumps forward to channel 0's
                        // GetTimestampTicks() plus GetHeaderLength() when that offset lies ahead,
                        // e.g. at position 5000 with a sum of 5200, 200 bytes are skipped.
                        if (reader.BaseStream.Position < infoMap[0].GetTimestampTicks() + infoMap[0].GetHeaderLength())
                        {
                            int count = (int)(infoMap[0].GetTimestampTicks() + infoMap[0].GetHeaderLength() - reader.BaseStream.Position);
                            reader.ReadBytes(count);
                        }
                    }
                    yield return result;
                }
                else channel = 0;
            }
            infoMap = null;
        }
        finally
        {
            reader.Dispose();
        }
    }
}

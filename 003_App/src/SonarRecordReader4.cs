/*
 * Reads one sonar record from a binary stream into a RangeScale marked as primary sonar. Fields
 * are read in a fixed order, and unused ones are still read to advance the stream. An identifier
 * that does not match, or any exception while reading, yields null. The reader keeps the time of
 * the first record it parsed, and each record's channel holds the milliseconds elapsed since then.
 */
using System.IO;
using LorroZo.Core;

internal sealed class SonarRecordReader4 : RecordReaderBase
{
    private static int fiOffset;

    /// <summary>
    /// Set from the first identified record and never reset, so every later record read by this
    /// instance is timed against it.
    /// </summary>
    private System.DateTimeOffset fBeginning = System.DateTimeOffset.MinValue;

    internal SonarRecordReader4()
    {
    }

    internal override SonarRecord ReadRecord(BinaryReader binReader, long iRecordPosition = 0L)
    {
        SonarRecord record;
        try
        {
            string sIdentifier = new string(binReader.ReadChars(4));
            if (!sIdentifier.Contains(StringTable.Lookup(303944490)))
            {
                record = null;
            }
            else
            {
                binReader.ReadInt32();
                binReader.ReadInt32();
                System.DateTimeOffset dateTimeOffset;
                byte[] bytes;
                int millisecond = binReader.ReadInt32();
                int second = binReader.ReadInt32();
                // Milliseconds are read before seconds; the time is the Unix epoch plus both, in
                // UTC.
                dateTimeOffset = new System.DateTimeOffset(1970, 1, 1, 0, 0, 0, System.TimeSpan.FromSeconds(0d))
                                  + System.TimeSpan.FromSeconds(second)
                                 + System.TimeSpan.FromMilliseconds(millisecond);
                if (fBeginning == System.DateTimeOffset.MinValue)
                {
                    fBeginning = dateTimeOffset;
                }
                binReader.ReadInt32();
                binReader.ReadInt32();
                binReader.ReadInt32();
                int depthPoints = binReader.ReadInt32();
                float deviceLowDepth = binReader.ReadSingle();
                int pingIndex = binReader.ReadInt32();
                binReader.ReadInt32();
                float depth = binReader.ReadSingle();
                binReader.ReadSingle();
                binReader.ReadSingle();
                binReader.ReadSingle();
                float latitude = binReader.ReadSingle();
                float longitude = binReader.ReadSingle();
                binReader.ReadInt32();
                binReader.ReadSingle();
                binReader.ReadSingle();
                // Each sample is read as a 16-bit value and cast to byte, which keeps the low 8
                // bits, so 300 becomes 44. A negative count throws, is caught, and returns null.
                bytes = new byte[depthPoints];
                for (int i = 0; i < depthPoints; i++)
                {
                    short readInt16 = binReader.ReadInt16();
                    bytes[i] = (byte)readInt16;
                }
                fiOffset += 500;
                RangeScale sonarRecord = new RangeScale(eSonarType.LowrancePrimary);
                sonarRecord.SetPingIndex(pingIndex);
                // Latitude and longitude are stored as radians and converted to degrees here.
                sonarRecord.SetLatitude(LorroZo.Core.Utils.MathUtils.to_degrees(latitude));
                sonarRecord.SetLongitude(LorroZo.Core.Utils.MathUtils.to_degrees(longitude));
                sonarRecord.SetHeading(0.0);
                sonarRecord.SetDepth(depth);
                // Example: if the first record is at second 100, ms 0, a record at second 101, ms
                // 250 gets channel 1250.
                sonarRecord.SetChannel((int)(dateTimeOffset - fBeginning).TotalMilliseconds);
                sonarRecord.SetRawData(bytes);
                sonarRecord.SetBearing(0.0);
                sonarRecord.SetDistance(deviceLowDepth);
                sonarRecord.SetWidth(depthPoints);
                sonarRecord.SetSonarType(eSonarType.LowrancePrimary);
                sonarRecord.SetIsValid(true);
                sonarRecord.SetRange(0.0);
                sonarRecord.SetIsReversed(true);
                sonarRecord.UpdateScale(true);
                record = sonarRecord;
            }
        }
        catch (System.Exception)
        {
            record = null;
        }
        return record;
    }
}

using System.IO;
using LorroZo.Core;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class BinaryRecordParserTests
    {
        private static void WriteRecord(BinaryWriter w, byte sonarType, byte[] samples)
        {
            w.Write(0); w.Write(new byte[24]);
            w.Write((short)(144 + samples.Length)); w.Write((short)0);
            w.Write(sonarType); w.Write((byte)0); w.Write((short)samples.Length);
            w.Write(0u); w.Write(new byte[4]);
            w.Write(10f); w.Write(new byte[16]);   // end distance, feet
            w.Write(20f); w.Write(new byte[32]);   // depth, feet
            w.Write(0f); w.Write(0f); w.Write(0); w.Write(0); w.Write(new byte[24]);
            w.Write(3u);                           // channel
            w.Write(samples);
        }

        [Fact]
        public void SkipsUnknownTypesAndReadsTheNextRecordInMetres()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            WriteRecord(w, 9, new byte[8]);
            WriteRecord(w, 5, new byte[] { 1, 2, 3, 4 });
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var parser = new BinaryRecordParser();

            Assert.Null(parser.ReadRecord(reader));
            var record = parser.ReadRecord(reader);

            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(eSonarType.LowranceSIBoth, record.GetSonarType());
            Assert.Equal(3, record.GetChannel());
            Assert.Equal(6.09, record.GetDepth(), 3);    // whole centimetres
            Assert.Equal(3.04, record.GetDistance(), 3);
            Assert.Equal(1.52, record.GetDistanceAt(2), 3);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, record.GetRawData());
        }
    }
}

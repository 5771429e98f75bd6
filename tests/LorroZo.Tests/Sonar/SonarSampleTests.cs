using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class SonarSampleTests
    {
        private sealed class Record : SonarRecord
        {
            public override double GetBearing() => 0d;
            public override void SetBearing(double bearing) { }
            public override double GetDistance() => 0d;
            public override void SetDistance(double distance) { }
            public override int FindIndexAt(double distance) => 0;
            public override double GetDistanceAt(int index) => 0d;
        }

        private sealed class TenPerMetreRecord : SonarRecord
        {
            public override double GetBearing() => 0d;
            public override void SetBearing(double bearing) { }
            public override double GetDistance() => 0d;
            public override void SetDistance(double distance) { }
            public override int FindIndexAt(double distance) => (int)(distance * 10);
            public override double GetDistanceAt(int index) => index / 10d;
        }

        private static SonarSample Run(int time, double range, params byte[][] records)
        {
            var record = new Record();
            record.SetChannel(time);
            record.SetRange(range);
            var sample = new SonarSample(record);
            sample.Segments.Add(new Tuple<int, int>(0, time));
            sample.RawRecords.AddRange(records);
            sample.RecordCount = records.Length;
            return sample;
        }

        [Fact]
        public void A_record_time_runs_between_the_markers_and_back()
        {
            var sample = Run(1000, 0d, new byte[20][]);
            sample.Segments.Add(new Tuple<int, int>(16, 1800));
            sample.EndTime = 2000;

            Assert.Equal(1400, sample.GetLineOrder(8));
            Assert.Equal(1900, sample.GetLineOrder(18));
            Assert.Equal(18f, sample.GetRangePosition(1900));
        }

        [Fact]
        public void A_channel_spans_the_earliest_start_to_the_latest_end_and_nearest_to_farthest_range()
        {
            var first = Run(500, 2d);
            first.EndTime = 900;
            first.MaxRange = 30d;
            var second = Run(900, 1d);
            second.EndTime = 1700;
            second.MaxRange = 40d;

            var set = new SampleSet(new List<SonarSample> { first, second });

            Assert.Equal(500, set.GetMinOffset());
            Assert.Equal(1200, set.GetOffsetSpan());
            Assert.Equal(1d, set.GetMinimumRange());
            Assert.Equal(39d, set.GetSonarDataLength());
        }

        [Fact]
        public void Runs_are_packed_record_by_record_into_square_tiles()
        {
            var first = Run(0, 0d, new byte[] { 1, 2, 3 }, new byte[] { 4 });
            var second = Run(100, 0d, new byte[] { 5, 6 }, new byte[] { 7, 8 }, new byte[] { 9, 9 });

            var tiles = ImageTileExporter.PackSegments(LorroZo.Core.eSonarChannel.Primary, new List<SonarSample> { first, second }, 4, 2, 0);

            Assert.Single(tiles);
            Assert.Equal(new byte[] { 1, 2, 5, 6, 4, 0, 7, 8, 0, 0, 9, 9, 0, 0, 0, 0 }, tiles[0]);
            Assert.Equal(new[] { 0, 2, 0 }, new[] { second.RowIndex, second.ColumnOffset, second.RangeStart });
        }

        [Fact]
        public void A_record_that_ends_before_the_second_echo_adds_nothing_to_its_average()
        {
            // At a depth of 10 m the second echo lies at 20-22 m, past the end of the shorter record.
            SonarRecord Echoes(int length)
            {
                var record = new TenPerMetreRecord();
                record.SetDepth(10d);
                record.SetRawData(Enumerable.Range(0, length).Select(i => (byte)(i < 100 ? 0 : 40)).ToArray());
                return record;
            }
            var alone = new BottomTypeClassifier();
            alone.ApplyBottomDepths(Echoes(300));
            var both = new BottomTypeClassifier();
            both.ApplyBottomDepths(Echoes(300));
            both.ApplyBottomDepths(Echoes(150));

            DepthSample expected = new DepthSample(), actual = new DepthSample();
            alone.WriteBottomDepths(expected);
            both.WriteBottomDepths(actual);

            Assert.Equal(expected.GetStoredHardness(LorroZo.Models.eBottomType.E2), actual.GetStoredHardness(LorroZo.Models.eBottomType.E2));
        }
    }
}

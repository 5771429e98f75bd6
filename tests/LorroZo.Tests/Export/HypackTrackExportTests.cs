using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Xunit;

namespace LorroZo.Tests.Export
{
    // The track file's name is a hidden format string, which here names one file in the working directory.
    [Collection("Working directory")]
    public class HypackTrackExportTests
    {
        private static string WriteInWorkingFolder(Func<string, bool> export)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                Assert.True(export(folder));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
            return Directory.GetFiles(folder).Single();
        }

        [Fact]
        public void A_track_is_written_as_a_fishfinder_track_file_that_reads_back_with_its_name_positions_and_depths()
        {
            var points = new List<DepthSample> { new DepthSample(0L) { Latitude = 45.5, Longitude = -73.25 }, new DepthSample(0L) { Latitude = 45.501, Longitude = -73.249 } };
            points[0].SetDepth(450);
            points[1].SetDepth(520);
            var track = new GPSDepthTrack(points, DateTimeOffset.UtcNow, TimeZoneInfo.Utc, null, null, null, 0L) { Name = "Run" };

            string written = WriteInWorkingFolder(folder => HumminbirdFormat.ExportTracks(folder, new[] { track }, false, false, false));

            GPSDepthTrack read = HumminbirdFormat.ReadDepthTrack(written, 1, false);
            Assert.Equal("Run", read.Name);
            DepthSample last = read.Track_points.Last();
            Assert.Equal((45.501, -73.249, 520.0), (Math.Round(last.Latitude, 4), Math.Round(last.Longitude, 4), (double)last.GetDepth()));
            Assert.Equal(450.0, read.Track_points[1].GetDepth());
        }

        [Fact]
        public void The_contours_of_a_map_layer_are_written_under_the_layer_name_with_the_contour_depth()
        {
            var contours = new ContourLayer(new LineStyle2(), "Contours", MapLayer.eProjectMapLayerType.MajorContour, true,
                new[] { new Contour(new PolyLine(new[] { new Point(45.5, -73.25), new Point(45.501, -73.249) }), new LineStyle2(), 300f) });

            string written = WriteInWorkingFolder(folder => HumminbirdFormat.ExportMapLayers(folder, new VectorLayerBase[] { contours }, false));

            GPSDepthTrack read = HumminbirdFormat.ReadDepthTrack(written, 1, false);
            Assert.Equal("Contours", read.Name);
            Assert.Equal((45.501, -73.249, 300.0), (Math.Round(read.Track_points.Last().Latitude, 4), Math.Round(read.Track_points.Last().Longitude, 4), (double)read.Track_points.Last().GetDepth()));
        }

        [Fact]
        public void Segments_are_parted_by_a_break_and_one_too_long_for_the_file_starts_a_new_chunk()
        {
            var shortLine = new List<HumminbirdFormat.TrackSample> { new HumminbirdFormat.TrackSample { Latitude = 45, Longitude = -73 } };
            var longLine = Enumerable.Range(0, 21833).Select(i => new HumminbirdFormat.TrackSample { Latitude = 45, Longitude = -73 + i * 1e-5 }).ToList();

            var joined = HumminbirdFormat.SplitIntoChunks(new List<List<HumminbirdFormat.TrackSample>> { shortLine, shortLine });
            var parted = HumminbirdFormat.SplitIntoChunks(new List<List<HumminbirdFormat.TrackSample>> { shortLine, longLine });

            List<HumminbirdFormat.TrackSample> chunk = Assert.Single(joined);
            Assert.Equal(new short[] { 0, 0, short.MaxValue, short.MinValue, 0, 0 }, chunk.Select(s => s.DeltaX));
            Assert.Equal(new[] { 2, 21833 + 1 }, parted.Select(c => c.Count));
        }

        [Fact]
        public void A_segment_too_long_for_one_file_is_split_over_files_and_keeps_its_last_point()
        {
            var line = Enumerable.Range(0, 21834).Select(i => new HumminbirdFormat.TrackSample { Latitude = 45, Longitude = -73 + i * 1e-5 }).ToList();

            var chunks = HumminbirdFormat.SplitIntoChunks(new List<List<HumminbirdFormat.TrackSample>> { line });

            Assert.All(chunks, c => Assert.InRange(c.Count, 1, 21834));
            Assert.Equal(line.Last().Longitude, chunks.Last().Last().Longitude);
        }

        [Fact]
        public void A_depth_track_longer_than_the_file_reads_back_up_to_the_last_point_written()
        {
            var points = Enumerable.Range(0, 21840).Select(i => new DepthSample(0L) { Latitude = 45.5, Longitude = -73.25 + i * 1e-6 }).ToList();
            var track = new GPSDepthTrack(points, DateTimeOffset.UtcNow, TimeZoneInfo.Utc, null, null, null, 0L) { Name = "Long" };

            string written = WriteInWorkingFolder(folder => { HumminbirdFormat.WriteDepthTrack(track, folder, false, false, 0); return true; });

            GPSDepthTrack read = HumminbirdFormat.ReadDepthTrack(written, 1, false);
            Assert.Equal(21836, read.Track_points.Count);
        }
    }
}

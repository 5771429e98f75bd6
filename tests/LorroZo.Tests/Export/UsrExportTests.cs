using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class UsrExportTests
    {
        private static string ReadString(BinaryReader reader, Encoding encoding)
        {
            return encoding.GetString(reader.ReadBytes(reader.ReadInt32()));
        }

        [Fact]
        public void A_track_is_written_as_a_user_data_file_with_its_name_points_and_depths_in_feet()
        {
            var points = new List<DepthSample> { new DepthSample(0L) { Latitude = 45.5, Longitude = -73.25 }, new DepthSample(0L) { Latitude = 45.501, Longitude = -73.249 } };
            points[0].SetDepth(450);
            points[1].SetDepth(3048);
            var track = new GPSDepthTrack(points, DateTimeOffset.UtcNow, TimeZoneInfo.Utc, null, null, null, 0L) { Name = "Run" };
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Run.usr");

            new LowranceExporter(path, 5).Export(new List<Waypoint>(), new List<GPSDepthTrack> { track });

            using var reader = new BinaryReader(File.OpenRead(path));
            Assert.Equal((5, 10), (reader.ReadInt32(), reader.ReadInt32()));
            ReadString(reader, Encoding.UTF8); ReadString(reader, Encoding.UTF8);
            reader.ReadBytes(4 + 4 + 1 + 4);
            ReadString(reader, Encoding.UTF8);
            Assert.Equal((0, 0, 1), (reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
            reader.ReadBytes(4 + 4 + 4 + 2);
            Assert.Equal("Run", ReadString(reader, Encoding.Unicode));
            reader.ReadBytes(4 + 4);
            ReadString(reader, Encoding.Unicode);
            reader.ReadBytes(4 + 4 + 3 + 4);
            Assert.Equal(2, reader.ReadInt32());
            reader.ReadBytes((3 + 4 + 8 + 8 + 4 + 1 + 4) + 3 + 4);
            double longitude = reader.ReadDouble() * 180 / Math.PI, latitude = reader.ReadDouble() * 180 / Math.PI;
            reader.ReadBytes(4 + 1);
            Assert.Equal((-73.249, 45.501, 100.0), (Math.Round(longitude, 6), Math.Round(latitude, 6), Math.Round(reader.ReadSingle(), 3)));
        }

        [Fact]
        public void A_waypoint_is_written_with_its_name_and_its_first_note_as_the_comment()
        {
            var waypoint = new Waypoint(1) { Name = "Rock", Latitude = 45.5, Longitude = -73.25 };
            waypoint.Notes.Add(new Views.SonarNote { Note = "Shallow" });
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Rock.usr");

            new LowranceExporter(path, 5).Export(new List<Waypoint> { waypoint }, new List<GPSDepthTrack>());

            using var reader = new BinaryReader(File.OpenRead(path));
            reader.ReadBytes(4 + 4);
            ReadString(reader, Encoding.UTF8); ReadString(reader, Encoding.UTF8);
            reader.ReadBytes(4 + 4 + 1 + 4);
            ReadString(reader, Encoding.UTF8);
            Assert.Equal(1, reader.ReadInt32());
            reader.ReadBytes(16 + 4 + 4 + 4 + 2);
            Assert.Equal("Rock", ReadString(reader, Encoding.Unicode));
            reader.ReadBytes(4 + 4 + 4 + 4 + 2 + 2);
            Assert.Equal("Shallow", ReadString(reader, Encoding.Unicode));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.Tests.Shell;
using Xunit;

namespace LorroZo.Tests.Import
{
    /// <summary>
    /// A small file of each format, read by the reader ImporterFactory picks (its extensions are
    /// hidden strings, so the tests hand it the keys it compares with) and stored as the import
    /// stores it. Tracks end at their reader's items: their store runs through hidden SQL.
    /// </summary>
    [Collection("Open workspace")]
    public class FormatImportTests
    {
        private static readonly GPSSounderProfile Profile = new GPSSounderProfile();

        private static string WriteFile(string name, string text)
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllText(file, text);
            return file;
        }

        private static List<TrackFileItem> Read(int extensionKey, string file)
        {
            return ImporterFactory.CreateImporter(StringTable.Lookup(extensionKey), null, null).ReadProfiles(file, Path.GetFileNameWithoutExtension(file), Profile);
        }

        [Fact]
        public void A_gpx_file_gives_a_track_timed_in_milliseconds_and_stores_its_waypoints_with_the_workspace_time_zone()
        {
            OpenWorkspaceCollection.Open();
            string file = WriteFile("run.gpx", "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\" xmlns:x=\"urn:depth\">"
                + "<wpt lat=\"50.3\" lon=\"-3.6\"><time>2020-05-01T11:00:00Z</time><name>Reef</name><extensions><x:DepthMeter>4.5</x:DepthMeter></extensions></wpt>"
                + "<trk><trkseg><trkpt lat=\"50.25\" lon=\"-3.5\"><time>2020-05-01T12:00:00Z</time><extensions><x:Depth>3.5</x:Depth></extensions></trkpt>"
                + "<trkpt lat=\"50.26\" lon=\"-3.49\"><time>2020-05-01T12:00:10Z</time></trkpt>"
                + "<trkpt lat=\"50.27\" lon=\"-3.48\"><time>2020-05-01T12:01:00Z</time></trkpt></trkseg></trk></gpx>");

            List<TrackFileItem> items = Read(303955064, file);
            ImportCommand.Store(items.OfType<DuplicateWaypointsItem>().Cast<TrackFileItem>().ToList(), Profile);

            var track = (GPSDepthTrack)items.OfType<GpsDepthTrackItem>().Single().Model;
            Assert.Equal(new[] { 0, 10000, 60000 }, track.Track_points.Select(p => p.GetOrder()));
            Assert.Equal(350, track.Track_points[0].GetDepth(), 6);
            Assert.Equal(new DateTimeOffset(2020, 5, 1, 12, 1, 0, TimeSpan.Zero), track.EndTime);
            var stored = (WaypointCollection)WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)].Last();
            Waypoint reef = stored.Waypoints.Single();
            Assert.Equal(("Reef", 50.3, -3.6, 450d), (reef.Name, reef.Latitude, reef.Longitude, reef.Depth_cm));
            Assert.Equal(SettingsStore.GetTimeZone().Id, stored.TimeZone.Id);
        }

        [Fact]
        public void A_gpx_waypoint_name_keeps_a_character_beyond_the_basic_plane()
        {
            string file = WriteFile("marks.gpx", "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"><wpt lat=\"50.3\" lon=\"-3.6\"><name>Reef \U0001F41F</name></wpt></gpx>");

            var marks = (WaypointCollection)Read(303955064, file).OfType<DuplicateWaypointsItem>().Single().Model;
            Assert.Equal("Reef \U0001F41F", marks.Waypoints.Single().Name);
        }

        [Fact]
        public void A_waypoint_file_and_a_camera_mark_are_stored_once_and_a_second_import_adds_nothing()
        {
            OpenWorkspaceCollection.Open();
            var assets = WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)];
            assets.Clear();
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "marks.hwr");
            var time = new DateTimeOffset(2020, 5, 1, 12, 0, 0, TimeSpan.Zero);
            HumminbirdFormat.WriteWaypoints(file, new[] { new Waypoint(0, null) { Name = "Wreck", Latitude = 45.5, Longitude = -73.25, Time = time } }, false, false);
            var camera = new Waypoint(0, null) { Name = "Photo", Latitude = 45.6, Longitude = -73.2, Time = time };

            List<TrackFileItem> items = Read(303954967, file);
            items.Add(new WaypointListItem("photo", "photo", "photo.dat", camera, null, Profile));
            ImportCommand.Store(items, Profile);
            ImportCommand.Store(Read(303954967, file), Profile);

            Assert.Equal(new[] { "Wreck", "Photo" }, assets.Cast<WaypointCollection>().Select(c => c.Waypoints.Single().Name));
            Assert.Equal(45.5, assets.Cast<WaypointCollection>().First().Waypoints[0].Latitude, 4);
        }

        [Fact]
        public void An_nmea_log_read_with_the_default_sentence_choice_gives_positions_with_the_last_depth_in_centimetres()
        {
            string file = WriteFile("log.nmea", "$GPGGA,,5014.400,N,00330.600,W,1,08,0.9,0.0,M,0.0,M,,\r\n"
                + "$GPGGA,120000,5015.000,N,00330.000,W,1,08,0.9,0.0,M,0.0,M,,\r\n"
                + "$SDDBT,14.8,f,4.5,M,2.5,F\r\n"
                + "$GPGGA,120010,5015.600,N,00329.400,W,1,08,0.9,0.0,M,0.0,M,,\r\n");

            ISounderProfileReader reader = ImporterFactory.CreateImporter(StringTable.Lookup(303944307), new csv_import_options(), new NmeaImportViewModel());
            var track = (GPSDepthTrack)reader.ReadProfiles(file, "log", Profile).Single().Model;

            Assert.Equal(new[] { (50.24, -3.51, 0d, 0), (50.25, -3.5, 0d, 0), (50.26, -3.49, 450d, 10000) },
                track.Track_points.Select(p => (Math.Round(p.Latitude, 6), Math.Round(p.Longitude, 6), Math.Round(p.GetDepth(), 6), p.GetOrder())));
        }

        // The CSV reader itself can't run off Windows: it reports progress to the status bar, whose
        // view model holds a WPF Point. Its sink, picked by the same options, runs here.
        [Fact]
        public void Csv_soundings_thinned_to_a_grid_average_the_depths_of_each_cell()
        {
            var csv = new csv_import_options();
            csv.SetUseAlternateProjection(true);
            ITrackPointBuffer sink = SoundingSinkFactory.Create(csv);
            foreach (var (latitude, longitude, depth) in new[] { (50.25, -3.5, 400d), (50.25001, -3.50001, 500d), (50.25, -3.499, 700d), (50.2505, -3.5, 900d) })
            {
                var sample = new DepthSample(0L) { Latitude = latitude, Longitude = longitude };
                sample.SetDepth(depth);
                sink.AddPoint(sample);
            }

            List<DepthSample> points = sink.GetPoints();

            Assert.Equal(new[] { 900d, 450d, 700d }, points.Select(p => p.GetDepth()));
            Assert.Equal((50.25, -3.5), (points[1].Latitude, points[1].Longitude));
            // Each point stands at its cell's centre, a whole number of 10 m cells from the first sample.
            var origin = new LorroZo.Core.Geo.Geometry.Point(50.25, -3.5);
            Assert.All(points, p => Assert.Equal(0, Math.IEEERemainder(LorroZo.Core.Geo.Operations.DistanceCalculations.distance_from_origin_y_metres(origin, p.Latitude), 10), 3));
            Assert.All(points, p => Assert.Equal(0, Math.IEEERemainder(LorroZo.Core.Geo.Operations.DistanceCalculations.distance_from_origin_x_metres(origin, p.Longitude), 10), 3));
        }

        [Fact]
        public void A_sounder_log_gives_a_track_of_its_primary_channel_from_its_own_date_with_depths_in_centimetres_and_times_in_milliseconds()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "run.sl2");
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write((short)2);
                writer.Write((short)0);
                writer.Write((short)3200);
                writer.Write((short)0);
                void Frame(short type, float depthFeet, double latitude, double longitude, int timeMs)
                {
                    var frame = new byte[148];
                    BitConverter.GetBytes((int)writer.BaseStream.Position).CopyTo(frame, 0);
                    BitConverter.GetBytes((short)frame.Length).CopyTo(frame, 28);
                    BitConverter.GetBytes(type).CopyTo(frame, 32);
                    BitConverter.GetBytes((short)4).CopyTo(frame, 34);
                    BitConverter.GetBytes(depthFeet).CopyTo(frame, 64);
                    BitConverter.GetBytes(MercatorConverter.LongitudeToX(longitude)).CopyTo(frame, 108);
                    BitConverter.GetBytes(MercatorConverter.LatitudeToY(latitude)).CopyTo(frame, 112);
                    BitConverter.GetBytes(timeMs).CopyTo(frame, 140);
                    writer.Write(frame);
                }
                Frame(0, 10f, 50.25, -3.5, 1000);
                Frame(1, 99f, 50.25, -3.5, 1200);
                Frame(0, 12f, 50.26, -3.49, 3500);
                // The log's own date: Unix seconds at byte 68, in bytes the first frame skips.
                writer.Seek(68, SeekOrigin.Begin);
                writer.Write(1700000000);
            }

            var track = (GPSDepthTrack)Read(303945148, file).Single().Model;

            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000), track.StartTime);

            Assert.Equal(new[] { (50.25, -3.5, 304d, 0), (50.26, -3.49, 365d, 2500) },
                track.Track_points.Select(p => (Math.Round(p.Latitude, 4), Math.Round(p.Longitude, 4), Math.Round(p.GetDepth(), 3), p.GetOrder())));
        }
    }
}

using System.IO;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Import
{
    public class ImporterFactoryTests
    {
        // The extensions are hidden strings, so the tests hand the factory the same keys it compares with.
        [Fact]
        public void An_imported_file_is_read_into_a_track_by_the_reader_its_extension_picks()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "run.gpx");
            File.WriteAllText(file, "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>"
                + "<trkpt lat=\"50.25\" lon=\"-3.5\"><time>2020-05-01T12:00:00Z</time></trkpt>"
                + "<trkpt lat=\"50.26\" lon=\"-3.49\"><time>2020-05-01T12:00:10Z</time></trkpt></trkseg></trk></gpx>");

            ISounderProfileReader reader = ImporterFactory.CreateImporter(StringTable.Lookup(303955064), null, null);
            TrackFileItem item = reader.ReadProfiles(file, "run", new GPSSounderProfile()).Single();
            var track = (GPSDepthTrack)item.Model;

            Assert.IsType<GpxTrackImporter>(reader);
            Assert.Equal(("run", 2), (track.Name, track.Track_points.Count));
            Assert.Equal((50.26, -3.49), (track.Track_points[1].Latitude, track.Track_points[1].Longitude));
        }

        [Fact]
        public void A_shared_log_extension_is_read_as_nmea_first_then_as_kept_rows_then_as_soundings_else_not_at_all()
        {
            string shared = StringTable.Lookup(303944307);
            var csv = new csv_import_options();

            Assert.IsType<NmeaTrackImporter>(ImporterFactory.CreateImporter(shared, csv, new NmeaImportViewModel()));
            Assert.IsType<SoundingCsvImporter>(ImporterFactory.CreateImporter(shared, csv, null));
            csv.SetKeepEmptyRows(true);
            Assert.IsType<SimpleImporter>(ImporterFactory.CreateImporter(shared, csv, null));
            Assert.Null(ImporterFactory.CreateImporter(shared, null, null));
            Assert.Null(ImporterFactory.CreateImporter(".gpx", csv, null));
        }
    }
}

using LorroZo.FileHandling;
using LorroZo.Models;
using Xunit;

namespace LorroZo.Tests.Import
{
    public class ImporterFactoryTests
    {
        // The extensions are hidden strings, so the test hands the factory the same keys it compares with.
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

using System;
using System.IO;
using Xunit;

namespace LorroZo.Tests.Import
{
    public class KmlLayerImportTests
    {
        // The two extensions the importer reads are hidden strings, so no file name can match them here;
        // what runs is the refusal of any other file.
        [Fact]
        public void A_file_of_another_extension_is_refused_by_name()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "shore.gpx");
            File.WriteAllText(file, "<kml xmlns=\"http://www.opengis.net/kml/2.2\"/>");

            var refused = Assert.Throws<Exception>(() => KmlImporter.LoadLayers(file));

            Assert.Equal(StringTable.Lookup(303942022) + "shore.gpx" + StringTable.Lookup(303941247), refused.Message);
        }
    }
}

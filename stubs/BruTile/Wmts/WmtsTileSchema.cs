// Stands in for BruTile.Wmts.WmtsTileSchema (BruTile is not served by any package registry): the
// tile schema of one layer of a WMTS service over one of its tile matrix sets.
namespace BruTile.Wmts
{
    public class WmtsTileSchema : ITileSchema
    {
        public string Name { get; set; }

        public string Srs { get; set; }

        public string Format { get; set; }

        public string Abstract { get; set; }
    }
}

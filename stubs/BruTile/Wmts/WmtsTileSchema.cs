// Stands in for BruTile.Wmts.WmtsTileSchema (BruTile is not served by any package registry): the
// tile schema of one layer of a WMTS service over one of its tile matrix sets. The stand-in reads
// no tile matrices, so it has no levels and gives no tiles.
using System.Collections.Generic;
using System.Linq;

namespace BruTile.Wmts
{
    public class WmtsTileSchema : ITileSchema
    {
        public string Name { get; set; }

        public string Srs { get; set; }

        public string Format { get; set; }

        public string Abstract { get; set; }

        public IDictionary<string, Resolution> Resolutions { get; } = new Dictionary<string, Resolution>();

        public YAxis YAxis => YAxis.OSM;

        public IEnumerable<TileInfo> GetTileInfos(Extent extent, string levelId)
        {
            return Enumerable.Empty<TileInfo>();
        }
    }
}

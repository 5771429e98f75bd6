// Stands in for BruTile's ITileSchema (BruTile is not served by any package registry): how a tile
// service divides the world into tiles, by name, spatial reference and image format, its levels and
// the tiles of a level that cover an extent.
using System.Collections.Generic;

namespace BruTile
{
    public interface ITileSchema
    {
        IDictionary<string, Resolution> Resolutions { get; }

        YAxis YAxis { get; }

        IEnumerable<TileInfo> GetTileInfos(Extent extent, string levelId);

        string Name { get; }

        string Srs { get; }

        string Format { get; }
    }
}

// Stands in for BruTile's ITileSource (BruTile is not served by any package registry): a source of
// map tiles, by name, over a tile schema, giving a tile's image bytes.
namespace BruTile
{
    public interface ITileSource
    {
        string Name { get; }

        ITileSchema Schema { get; }

        /// <summary>
        /// The tile's encoded image, or null when the source has none.
        /// </summary>
        byte[] GetTile(TileInfo tileInfo);
    }
}

// Stands in for BruTile's ITileSource (BruTile is not served by any package registry): a source of
// map tiles, by name, over a tile schema.
namespace BruTile
{
    public interface ITileSource
    {
        string Name { get; }

        ITileSchema Schema { get; }
    }
}

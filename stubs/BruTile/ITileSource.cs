// Stands in for BruTile's ITileSource (BruTile is not served by any package registry): a source of
// map tiles. The App's built code only passes it around.
namespace BruTile
{
    public interface ITileSource
    {
    }
}

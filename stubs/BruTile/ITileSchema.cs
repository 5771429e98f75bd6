// Stands in for BruTile's ITileSchema (BruTile is not served by any package registry): how a tile
// service divides the world into tiles, by name, spatial reference and image format.
namespace BruTile
{
    public interface ITileSchema
    {
        string Name { get; }

        string Srs { get; }

        string Format { get; }
    }
}

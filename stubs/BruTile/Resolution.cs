// Stands in for BruTile's Resolution (BruTile is not served by any package registry): one zoom level
// of a tile schema, by its id and the schema units one pixel spans.
namespace BruTile
{
    public struct Resolution
    {
        public Resolution(string id, double unitsPerPixel)
        {
            Id = id;
            UnitsPerPixel = unitsPerPixel;
        }

        public string Id { get; }

        public double UnitsPerPixel { get; }
    }
}

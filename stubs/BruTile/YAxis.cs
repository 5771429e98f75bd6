// Stands in for BruTile's YAxis (BruTile is not served by any package registry): the direction in
// which a tile service numbers its rows, TMS from the south, OSM from the north.
namespace BruTile
{
    public enum YAxis
    {
        TMS,
        OSM,
    }
}

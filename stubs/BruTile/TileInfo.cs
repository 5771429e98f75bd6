// Stands in for BruTile's TileIndex and TileInfo (BruTile is not served by any package registry):
// a tile by its column, row and level id.
namespace BruTile
{
    public struct TileIndex
    {
        public TileIndex(int col, int row, string level)
        {
            Col = col;
            Row = row;
            Level = level;
        }

        public int Col { get; }

        public int Row { get; }

        public string Level { get; }
    }

    public class TileInfo
    {
        public TileIndex Index { get; set; }
    }
}

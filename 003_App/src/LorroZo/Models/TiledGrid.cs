using System.Threading;

namespace LorroZo.Models
{
    /// <summary>
    /// A width by height grid of cells kept in square tiles of tile_size cells. A tile is made on
    /// its first write, so a cell of a tile never written reads as the default value.
    /// </summary>
    public class TiledGrid<T>
    {
        private readonly T default_value;
        private readonly int tile_size;
        private readonly int tiles_across;
        private readonly T[][] tiles;

        public TiledGrid(int width, int height, T default_value, int tile_size)
        {
            this.default_value = default_value;
            this.tile_size = tile_size;
            tiles_across = (width + tile_size - 1) / tile_size;
            tiles = new T[tiles_across * ((height + tile_size - 1) / tile_size)][];
        }

        public T this[int x, int y]
        {
            get
            {
                var tile = tiles[y / tile_size * tiles_across + x / tile_size];
                return tile == null ? default_value : tile[y % tile_size * tile_size + x % tile_size];
            }
            set
            {
                var index = y / tile_size * tiles_across + x / tile_size;
                var tile = tiles[index];
                if (tile == null)
                {
                    tile = new T[tile_size * tile_size];
                    for (var i = 0; i < tile.Length; ++i)
                        tile[i] = default_value;
                    // Parallel writers may make the same tile at once; the first one stored is kept.
                    tile = Interlocked.CompareExchange(ref tiles[index], tile, null) ?? tile;
                }

                tile[y % tile_size * tile_size + x % tile_size] = value;
            }
        }
    }
}

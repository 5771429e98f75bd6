using Xunit;

namespace LorroZo.Tests.Map
{
    public class MapTileIndexTests
    {
        [Fact]
        public void PositionFallsInItsWebMercatorTileRowsCountedFromTheNorth()
        {
            MapTile4.ToTileIndex(0d, 0d, 1, out int column, out int row);
            Assert.Equal((1, 1), (column, row));

            MapTile4.ToTileIndex(-179d, 80d, 2, out column, out row);
            Assert.Equal((0, 0), (column, row));

            MapTile4.ToTileIndex(100d, -30d, 3, out column, out row);
            Assert.Equal((6, 4), (column, row));
        }
    }
}

/// <summary>
/// A tile of an offline tile database, placed by its zoom level, column and row; its image is
/// loaded by the item collection it is handed to.
/// </summary>
public sealed class MapTile3 : ImageHolderBase
{
    public MapTile3(TileProvider provider, int zoomLevel, int column, int row)
        : base(column, row, zoomLevel)
    {
    }
}

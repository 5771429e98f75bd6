/// <summary>
/// A map tile placed by its column, row and zoom level in the Web Mercator tile grid, with rows
/// counted down from the north edge.
/// </summary>
public abstract class MapTile4
{
    protected MapTile4(int tileX, int tileY, int zoomLevel)
    {
        TileX = tileX;
        TileY = tileY;
        ZoomLevel = zoomLevel;
    }

    public int TileX { get; }

    public int TileY { get; }

    public int ZoomLevel { get; }

    /// <summary>
    /// The ground the tile covers, from its column, row and zoom level.
    /// </summary>
    public LorroZo.Core.Geo.Geometry.GeographicExtent GetExtent()
    {
        return ImageExtentReader.TileExtent(TileX, TileY, ZoomLevel);
    }

    /// <summary>
    /// The tile that holds the position at the zoom level; at zoom 1, longitude 0 and latitude 0
    /// fall in column 1, row 1.
    /// </summary>
    public static void ToTileIndex(double longitude, double latitude, int zoomLevel, out int column, out int row)
    {
        var tile = MapTileExporter.LonLatToTile(longitude, latitude, zoomLevel);
        column = (int)tile.X;
        row = (int)tile.Y;
    }
}

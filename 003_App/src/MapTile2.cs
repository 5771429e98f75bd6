using System.Globalization;
using BruTile;

/// <summary>
/// A tile of an online map source: its place in the tile grid (rows counted from the north), the
/// source that gives its image and the cache id the image is kept under.
/// </summary>
public sealed class MapTile2 : ImageHolderBase
{
    public MapTile2(TileInfo info, ITileSource tileSource, string cacheId)
        : base(info.Index.Col, NorthRow(info, tileSource), int.Parse(info.Index.Level, CultureInfo.InvariantCulture))
    {
        Info = info;
        TileSource = tileSource;
        CacheId = cacheId;
    }

    public TileInfo Info { get; }

    public ITileSource TileSource { get; }

    public string CacheId { get; }

    /// <summary>
    /// A source that counts rows from the south (TMS) has its row turned to count from the north.
    /// </summary>
    private static int NorthRow(TileInfo info, ITileSource tileSource)
    {
        int zoom = int.Parse(info.Index.Level, CultureInfo.InvariantCulture);
        return tileSource.Schema.YAxis == YAxis.TMS ? ImageExtentReader.TmsRow(zoom, info.Index.Row) : info.Index.Row;
    }
}

/*
 * Builds the built-in HTTP tile source from string-table entries. It uses zoom levels 0 to 18, OSM
 * y-axis order and an array of three further entries, then gives it its own cache id and enables
 * it.
 */
using BruTile;
using LorroZo.MapTiles;

public static class MapSourceFactory
{
    public static BruTileMapTileSource CreateDefaultTileSource()
    {
        var source = new HttpTileMapSource(StringTable.Lookup(303952676), StringTable.Lookup(303952841), 0, 18, YAxis.OSM, true,
            new[] { StringTable.Lookup(303952804), StringTable.Lookup(303952828), StringTable.Lookup(303952820) });
        source.SetCacheId(StringTable.Lookup(303951948));
        source.SetIsEnabled(true);
        return source;
    }
}

using System.Collections.Generic;
using System.Linq;
using LorroZo.MapTiles;

/// <summary>
/// Turns tile sources into their saved form and back. Only the user's sources are saved: the
/// built-in source (the one listed as enabled) is made anew on each start.
/// </summary>
public static class Serialization
{
    /// <summary>A saved source of a type that can't be made gives null.</summary>
    public static BruTileMapTileSource SerializableMapSource2BruTileMapTileSource(SerializableMapSource source)
    {
        BruTileMapTileSource result;
        switch (source.MapSourceType)
        {
            case BruTileMapTileSource.eBrutileMapSourceType.HTTP:
                result = new HttpTileMapSource(source.FriendlyName, source.MapTileUrl, source.MinZoom, source.MaxZoom, source.YAxis,
                    source.UsesServerNodes, source.ServerNodes?.ToArray());
                break;
            case BruTileMapTileSource.eBrutileMapSourceType.WMTS:
                result = new WmtsTileMapSource(source.FriendlyName, source.GetCapabilitiesUrl, source.MapLayerName, source.TileMatrixSetName);
                break;
            default:
                return null;
        }
        result.SetCacheId(source.CacheId);
        return result;
    }

    public static SerializableMapSourceCollection MapSources2SerializableMapSourceCollection(IEnumerable<BruTileMapTileSource> sources)
    {
        var collection = new SerializableMapSourceCollection();
        foreach (BruTileMapTileSource source in sources.Where(s => !s.GetIsEnabled()))
            collection.MapSources.Add(source.CreateSerializableSource());
        return collection;
    }
}

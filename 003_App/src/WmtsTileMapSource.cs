/*
 * WMTS map source that downloads a capabilities document once per URL, parses it into BruTile tile
 * sources and picks the one whose layer and tile matrix set match this instance. The parsed lists
 * are held in a static cache shared by every instance, so sources that point at the same URL reuse
 * one download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BruTile;
using BruTile.Wmts;
using LorroZo.MapTiles;

public sealed class WmtsTileMapSource : BruTileMapTileSource
{
    /// <summary>
    /// Keyed by the exact URL string. No entry is ever removed, including the empty list stored
    /// after a failed load.
    /// </summary>
    private static readonly Dictionary<string, List<ITileSource>> CapabilitiesCache =
        new Dictionary<string, List<ITileSource>>();

    private string capabilitiesUrl;
    private string layerName;
    private string tileMatrixSetName;

    /// <summary>
    /// Leaves the URL, layer and matrix set names null until their setters are called.
    /// </summary>
    public WmtsTileMapSource()
    {
    }

    public WmtsTileMapSource(string name, string capabilitiesUrl, string layerName, string tileMatrixSetName) : base(name)
    {
        SetCapabilitiesUrl(capabilitiesUrl);
        SetLayerName(layerName);
        SetTileMatrixSetName(tileMatrixSetName);
    }

    private static async Task<List<ITileSource>> LoadTileSourcesAsync(string url)
    {
        // A URL already present, even one that failed before, is answered from the cache without a
        // request.
        if (!CapabilitiesCache.ContainsKey(url))
        {
            try
            {
                var client = new HttpClient();
                using (var stream = await client.GetStreamAsync(url).ConfigureAwait(false))
                {
                    CapabilitiesCache[url] = new List<ITileSource>(
                        WmtsParser.Parse(stream, BoundingBoxAxisOrderInterpretation.Natural));
                }
            }
            catch (Exception ex)
            {
                // Caching an empty list makes CreateTileSource return null for this URL instead of
                // retrying the download.
                CapabilitiesCache[url] = new List<ITileSource>();
                Console.WriteLine(ex);
            }
        }

        return CapabilitiesCache[url];
    }

    public override BruTileMapTileSource.eBrutileMapSourceType Type
    {
        get { return BruTileMapTileSource.eBrutileMapSourceType.WMTS; }
    }

    public override SerializableMapSource CreateSerializableSource()
    {
        return new SerializableMapSource
        {
            MapSourceType = BruTileMapTileSource.eBrutileMapSourceType.WMTS,
            FriendlyName = FriendlyName,
            GetCapabilitiesUrl = GetCapabilitiesUrl(),
            MapLayerName = GetLayerName(),
            TileMatrixSetName = GetTileMatrixSetName(),
            CacheId = GetCacheId()
        };
    }

    public string GetCapabilitiesUrl()
    {
        return capabilitiesUrl;
    }

    public void SetCapabilitiesUrl(string value)
    {
        capabilitiesUrl = value;
    }

    public string GetLayerName()
    {
        return layerName;
    }

    public void SetLayerName(string value)
    {
        layerName = value;
    }

    public string GetTileMatrixSetName()
    {
        return tileMatrixSetName;
    }

    public void SetTileMatrixSetName(string value)
    {
        tileMatrixSetName = value;
    }

    protected override ITileSource CreateTileSource()
    {
        try
        {
            // Blocks on the asynchronous load through Result and returns the first source matching
            // both names, or null when none match. Exceptions are reported and also give null.
            return LoadTileSourcesAsync(GetCapabilitiesUrl()).Result.FirstOrDefault(MatchesLayer);
        }
        catch (Exception ex)
        {
            ExceptionReporter.ReportException(ex);
        }

        return null;
    }

    private bool MatchesLayer(ITileSource source)
    {
        // The layer name must match first. A null Schema then matches only when the tile matrix
        // set name is also null.
        if (source.Name == GetLayerName())
            return source.Schema?.Name == GetTileMatrixSetName();

        return false;
    }
}

using System.Collections.Generic;
using BruTile;
using BruTile.Predefined;
using BruTile.Web;
using LorroZo.MapTiles;

/// <summary>
/// An online tile service reached by a URL template, over the web-mercator schema; the server
/// names, when used, fill the template's server part in turn.
/// </summary>
public sealed class HttpTileMapSource : BruTileMapTileSource
{
    private readonly string mapTileUrl;
    private readonly int minZoom;
    private readonly bool usesServerNodes;

    public HttpTileMapSource(string name, string mapTileUrl, int minZoom, int maxZoom, YAxis yAxis, bool usesServerNodes, string[] serverNodes) : base(name)
    {
        this.mapTileUrl = mapTileUrl;
        this.minZoom = minZoom;
        MaxZoom = maxZoom;
        YAxis = yAxis;
        this.usesServerNodes = usesServerNodes;
        ServerNodes = serverNodes;
    }

    public int MaxZoom { get; }

    public YAxis YAxis { get; }

    public string[] ServerNodes { get; }

    public int GetMinZoom()
    {
        return minZoom;
    }

    public string GetMapTileUrl()
    {
        return mapTileUrl;
    }

    public bool GetUsesServerNodes()
    {
        return usesServerNodes;
    }

    public override eBrutileMapSourceType Type
    {
        get { return eBrutileMapSourceType.HTTP; }
    }

    public override SerializableMapSource CreateSerializableSource()
    {
        return new SerializableMapSource
        {
            MapSourceType = eBrutileMapSourceType.HTTP,
            FriendlyName = FriendlyName,
            CacheId = GetCacheId(),
            MapTileUrl = mapTileUrl,
            UsesServerNodes = usesServerNodes,
            ServerNodes = ServerNodes == null ? null : new List<string>(ServerNodes),
            MinZoom = minZoom,
            MaxZoom = MaxZoom,
            YAxis = YAxis
        };
    }

    protected override ITileSource CreateTileSource()
    {
        return new HttpTileSource(new GlobalSphericalMercator(YAxis, minZoom, MaxZoom), mapTileUrl,
            usesServerNodes ? ServerNodes : null, name: FriendlyName);
    }
}

/*
 * View model that wraps one tile source for display, showing its friendly name under "Name" and
 * its source type under "Type", and using the name as its string form.
 */
using System.ComponentModel;

using LorroZo.MapTiles;

public sealed class MapTileSourceLayer : ViewModelBase2
{
    private readonly BruTileMapTileSource source;

    public MapTileSourceLayer(BruTileMapTileSource source)
    {
        this.source = source;
    }

    [DisplayName(null)]
    public BruTileMapTileSource BruTileMapTileSource => this.source;

    [DisplayName("Name")]
    public string LayerName => BruTileMapTileSource.FriendlyName;

    [DisplayName("Type")]
    public BruTileMapTileSource.eBrutileMapSourceType Type => BruTileMapTileSource.Type;

    public override string ToString()
    {
        return LayerName;
    }
}

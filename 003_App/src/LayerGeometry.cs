/*
 * Bundles a stream geometry with its geographic extent and the map layer owner it belongs to; all
 * three are set once in the constructor and only read back.
 */
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;

public sealed class LayerGeometry
{
    private readonly StreamGeometry streamGeometry;

    private readonly GeographicExtent extent;

    private readonly MapLayerOwner layer;

    public LayerGeometry(MapLayerOwner layer, GeographicExtent extent, StreamGeometry streamGeometry)
    {
        this.layer = layer;
        this.extent = extent;
        this.streamGeometry = streamGeometry;
    }

    public StreamGeometry GetGeometry()
    {
        return streamGeometry;
    }

    public GeographicExtent GetExtent()
    {
        return extent;
    }

    public MapLayerOwner GetOwner()
    {
        return layer;
    }
}

/*
 * Wraps a list of map layers, created empty; GetLayers returns the live list.
 */
using System.Collections.Generic;
using LorroZo.Models.ProjectLayers;

public sealed class MapLayerList
{
    private readonly List<MapLayer> list;

    public MapLayerList()
    {
        list = new List<MapLayer>();
    }

    public List<MapLayer> GetLayers()
    {
        return list;
    }
}

/*
 * Lists the map tile sources; the first member, at zero, is the default.
 */
namespace LorroZo.MapTiles
{
    public enum eMapTileSource
    {
        MapQuestOpenStreetMap,
        MapQuestAerial,
        OpenCycleLandscape,
        MapBox,
        NorwayTopo,
        NorwayCoastalCharts
    }
}

/// <summary>
/// Declares four map layer kinds, ten map rendering styles and eleven background tile providers,
/// all in the global namespace with implicit values from zero.
/// </summary>
public enum MapLayerKind { Lines, Polygons, MapBoundaries, All }

public enum MapStyle
{
    VectorIsobath,
    VectorIsobathDepthOverlay,
    ShadedReliefBands,
    ShadedReliefGradient,
    ShadedReliefDepthOverlay,
    VectorIsobathOSM,
    ForUseAsImageOverlay,
    FlatRaster,
    GoogleEarthShadedRelief,
    GoogleEarthVector
}

public enum TileProvider
{
    MapQuestOpenStreetMap,
    MapQuestAerial,
    OpenCycleLandscape,
    MapBox,
    NorwayTopo,
    NorwayCoastalCharts,
    HereSatellite,
    HereTerrain,
    HereBaseMap,
    HereBaseMapGrey,
    HereBaseMapNight
}

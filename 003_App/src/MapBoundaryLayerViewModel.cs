using LorroZo.Models;
using static LorroZo.Models.ProjectLayers.MapLayer;

/// <summary>
/// The map item over one map boundary (a shoreline polyline) of the project.
/// </summary>
public class MapBoundaryLayerViewModel : PolyLineAsset
{
    public MapBoundaryLayerViewModel(MapBoundary boundary, LayerContext parentStyle)
        : base(boundary, parentStyle, eVectorColourScheme.RGB)
    {
    }
}

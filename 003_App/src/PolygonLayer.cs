using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using static LorroZo.Models.ProjectLayers.MapLayer;

/// <summary>
/// The map item over one polygon component; the polyline editor moves the nodes of its shell and
/// holes.
/// </summary>
public class PolygonLayer : ComponentViewModel
{
    public PolygonLayer(PolygonMapLayerComponent component, LayerContext parentStyle, eVectorColourScheme colourScheme, float opacity)
        : base(component, parentStyle, colourScheme, opacity)
    {
    }

    public Polygon Polygon => ((PolygonMapLayerComponent)Component).Polygon;

    public override void UpdateDragText(IEnumerable<ComponentViewModel> components)
    {
        int count = components.Count();
        DragText = string.Format("{0} Polygon{1}", count, count > 1 ? "s" : string.Empty);
        OnPropertyChanged(nameof(DragText));
    }
}

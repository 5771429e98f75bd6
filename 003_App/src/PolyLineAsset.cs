using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using static LorroZo.Models.ProjectLayers.MapLayer;

/// <summary>
/// The map item over one polyline component; its nodes are what the polyline editor moves.
/// </summary>
public class PolyLineAsset : ComponentViewModel
{
    public PolyLineAsset(PolyLineMapLayerComponent component, LayerContext parentStyle, eVectorColourScheme colourScheme)
        : base(component, parentStyle, colourScheme, 1f)
    {
    }

    public PolyLine PolyLine => ((PolyLineMapLayerComponent)Component).PolyLine;

    public override void UpdateDragText(IEnumerable<ComponentViewModel> components)
    {
        int count = components.Count();
        DragText = string.Format("{0} Line{1}", count, count > 1 ? "s" : string.Empty);
        OnPropertyChanged(nameof(DragText));
    }
}

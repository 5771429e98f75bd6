using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;
using static LorroZo.Models.ProjectLayers.MapLayer;

/// <summary>
/// The map item over one contour line of a contour layer.
/// </summary>
public class ContourComponentViewModel : PolyLineAsset
{
    public ContourComponentViewModel(ContourMapLayerViewModel layerViewModel, Contour contour, LayerContext parentStyle, eVectorColourScheme colourScheme)
        : base(contour, parentStyle, colourScheme)
    {
    }

    public Contour Contour => (Contour)Component;
}

using LorroZo.Models.ProjectLayers;

/// <summary>
/// The style a component is exported with.
/// </summary>
public static class LayerAttributes
{
    /// <summary>
    /// A copy of the component's own style that falls back to its layer's style for the values it
    /// leaves unset.
    /// </summary>
    public static LineStyle2 Get(VectorLayerBase layer, VectorMapLayerComponent component)
    {
        LineStyle2 style = component.Style.CloneStyle();
        style.SetParent(layer.Attributes);
        return style;
    }
}

using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// A project's spot depths: points the user sets a depth at.
/// </summary>
public class SpotDepthsLayer : ComponentList<SpotDepthComponent>
{
    public SpotDepthsLayer(LineStyle2 style, IEnumerable<SpotDepthComponent> items = null)
        : base(style, null, MapLayer.eProjectMapLayerType.SpotDepths, false, items, true, 1f)
    {
    }

    public override VectorMapLayerComponent CreateComponent()
    {
        return new SpotDepthComponent(new Point(0, 0), new LineStyle2(Attributes), 0f);
    }

    public override object Clone()
    {
        return new SpotDepthsLayer(Attributes?.CloneStyle(), GetItems().Select(c => (SpotDepthComponent)c.Clone()))
            { Id = Id, IsVisible = IsVisible, ColourScheme = ColourScheme };
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// A layer of single points.
/// </summary>
public class PointMapLayer : ComponentList<PointMapLayerComponent>
{
    public PointMapLayer(LineStyle2 style, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<PointMapLayerComponent> items = null, bool visible = true)
        : base(style, name, type, generated, items, visible, 1f)
    {
    }

    public override VectorMapLayerComponent CreateComponent()
    {
        return new PointMapLayerComponent(new Point(0, 0), new LineStyle2(Attributes));
    }

    public override object Clone()
    {
        return new PointMapLayer(Attributes?.CloneStyle(), Name, Type, IsGenerated,
            GetItems().Select(c => (PointMapLayerComponent)c.Clone()), IsVisible) { Id = Id, ColourScheme = ColourScheme };
    }
}

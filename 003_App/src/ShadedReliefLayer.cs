using System;
using System.Collections.Generic;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// The shaded-relief raster of a project: a polygon layer coloured through its linked palette.
/// </summary>
public class ShadedReliefLayer : PolygonMapLayer
{
    public ShadedReliefLayer(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType type, bool generated, bool visible, float opacity)
        : base(attributes, name, type, generated, visible, opacity)
    {
    }

    public ShadedReliefLayer(string name, MapLayer.eProjectMapLayerType type, bool generated, bool visible, float opacity)
        : base(name, type, generated, visible, opacity)
    {
    }
}

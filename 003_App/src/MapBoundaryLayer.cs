/*
 * A layer of MapBoundary items that passes its arguments to ComponentList, given either a line
 * style or a list of string pairs as data sources. It supplies an empty boundary as a new
 * component and clones itself with its style, items and Id.
 */
using System;
using System.Collections.Generic;
using DevComponents.WPF.Controls;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;

public sealed class MapBoundaryLayer : ComponentList<MapBoundary>
{
    public MapBoundaryLayer(LineStyle2 queries, string name,
        MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<MapBoundary> boundaries = null, bool isVisible = true, float opacity = 1)
        : base(queries, name, type, isGenerated, boundaries, isVisible, opacity)
    {
    }

    public MapBoundaryLayer(IEnumerable<Tuple<string, string>> dataSources, string name,
        MapLayer.eProjectMapLayerType type, bool isGenerated, IEnumerable<MapBoundary> boundaries = null,
        bool isVisible = true, float opacity = 1)
        : base(dataSources, name, type, isGenerated, boundaries, isVisible, opacity)
    {
    }

    public override VectorMapLayerComponent CreateComponent()
    {
        // A new boundary starts with a polyline built from a null point list and -1 for both
        // numeric arguments.
        return new MapBoundary(new LorroZo.Core.Geo.Geometry.PolyLine((IEnumerable<LorroZo.Core.Geo.Geometry.Point>)null), null, -1, -1);
    }

    public override object Clone()
    {
        var boundaries = GetItems();
        // The clone gets opacity 1 whatever this layer's value is, and a null style or item list
        // stays null.
        return new MapBoundaryLayer(Attributes?.CloneStyle(), Name, Type, IsGenerated,
            boundaries == null ? null : CloneObject.Clone<List<MapBoundary>>(boundaries), IsVisible, 1){ Id = Id };
    }
}

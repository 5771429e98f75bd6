/// <summary>
/// Splits a vector map layer's geometry into polylines of the given segment length. A Contour is
/// checked first, so its Value goes out through contourValue and its polyline is split on its own.
/// An Isobath or any polygon layer has its shell and all its holes split together as one list. Any
/// other polyline layer is split alone and contourValue stays 0. Any other layer type returns null,
/// and contourValue is still 0.
/// </summary>
public sealed class MapLayerPolyLineSplitter
{
    public static System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine> SplitLayerPolyLines(LorroZo.Models.ProjectLayers.VectorMapLayerComponent layer, out float contourValue, int segmentLength)
    {
        contourValue = 0f;
        if (layer is LorroZo.Models.ProjectLayers.Contour)
        {
            contourValue = ((LorroZo.Models.ProjectLayers.Contour)layer).Value;
            return LorroZo.Core.Geo.Operations.PolyLineSplitter.SplitPolyLine(((LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent)layer).PolyLine, segmentLength);
        }
        else if (layer is LorroZo.Models.ProjectLayers.Isobath || layer is LorroZo.Models.ProjectLayers.PolygonMapLayerComponent)
        {
            var pl = (LorroZo.Models.ProjectLayers.PolygonMapLayerComponent)layer;
            var lines = new System.Collections.Generic.List<LorroZo.Core.Geo.Geometry.PolyLine>() { pl.Polygon.Shell };
            lines.AddRange(pl.Polygon.Holes);
            return LorroZo.Core.Geo.Operations.PolyLineSplitter.SplitPolyLines(lines, segmentLength);
        }
        else if (layer is LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent)
        {
            return LorroZo.Core.Geo.Operations.PolyLineSplitter.SplitPolyLine(((LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent)layer).PolyLine, segmentLength);
        }
        return null;
    }
}

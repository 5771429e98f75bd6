/*
 * Two boundary helpers. A drag tool keeps the map's defined area in step with its selection
 * rectangle and starts hardness generation when a drag ends. A converter turns shapefile polygons
 * and lines into numbered MapBoundary items.
 */
using DotSpatial.Data;
using NMEA;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using System;
using System.Collections.Generic;
using System.IO;
using Point = System.Windows.Point;

internal sealed class MapAreaDragTool : ExtentSelectionVisual
{
    private readonly MapDocument _map;

    public MapAreaDragTool(MapDocument map) : base(map, map.DefinedMapArea)
    {
        _map = map;
    }

    public override void DragEnd()
    {
        base.DragEnd();
        // This runs once per drag, using the final extent.
        new HardnessGenerationCommand(_map.project.Model, Extent).getExecute().Invoke();

    }

    public override void Dragging(Point p)
    {
        base.Dragging(p);
        // Each move writes the extent back to the map, so the map's area follows the drag live.
        _map.DefinedMapArea = Extent;
    }

    public override void Render(App.Commands.PanelControl context)
    {
        // The area is re-read before each draw so that changes made elsewhere show. The clone
        // stops the tool from editing the map's object in place, and a null area gives a null
        // extent.
        Extent = _map.DefinedMapArea?.Clone();
        base.Render(context);
    }
}

public sealed class ShapefileBoundaryLoader : VectorLayerConverter
{

    private readonly string baseName;
    public ShapefileBoundaryLoader(string g) : base(null)
    {
        baseName = g;
    }

    public override IEnumerable<VectorMapLayerComponent> ConvertFeatures(IFeatureSet fs)
    {
        List<MapBoundary> components = new List<MapBoundary>();
        foreach (IFeature f in fs.Features)
        {
            // Only polygon and line geometries yield boundaries; other types are skipped.
            if (f.BasicGeometry is DotSpatial.Topology.Polygon || f.BasicGeometry is DotSpatial.Topology.MultiPolygon)
            {
                foreach (var x in ToPolygons(f.BasicGeometry, fs.Projection))
                {
                    // Numbers come from the count before adding, so they run 1-based across the
                    // feature set: a polygon with one hole gives 1 and 2, and the next item gets
                    // 3.
                    components.Add(new MapBoundary(x.Shell, string.Format(StringTable.Lookup(303955671), baseName, components.Count + 1), -1, -1));
                    foreach (var y in x.Holes)
                    {
                        components.Add(new MapBoundary(y, string.Format(StringTable.Lookup(303955671), baseName, components.Count + 1), -1, -1));
                    }
                }
            }
            else if (f.BasicGeometry is DotSpatial.Topology.LineString || f.BasicGeometry is DotSpatial.Topology.MultiLineString)
            {
                foreach (var x in ToPolyLines(f.BasicGeometry, fs.Projection))
                {
                    components.Add(new MapBoundary(x, string.Format(StringTable.Lookup(303955671), baseName, components.Count + 1), -1, -1));
                }
            }
        }
        return components;
    }
}

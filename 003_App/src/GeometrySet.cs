/*
 * Copies the given geometries (null gives an empty set) and picks one by zoom scale index. Indexes
 * past the end use the last geometry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

public sealed class GeometrySet
{
    
    List<Geometry> geometries;

    public GeometrySet(IEnumerable<Geometry> geometries)
    {
        this.geometries = geometries != null ? new List<Geometry>(geometries) : new List<Geometry>();
    }

    public List<Geometry> GetGeometries()
    {
        return geometries;
    }
    public Geometry GetGeometry(double zoom)
    {
        // On an empty set the index is -1, so the list access throws.
        return geometries[Math.Min(ZoomLevels.ScaleIndexFor(zoom), geometries.Count - 1)];
    }
}

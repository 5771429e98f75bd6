using System.Collections.Generic;
using System.Linq;
using DotSpatial.Topology;
using PolyLine = LorroZo.Core.Geo.Geometry.PolyLine;

/// <summary>
/// Turns the App's geographic shapes into shapefile geometries, x being the longitude and y the
/// latitude.
/// </summary>
public static class GeometryConverter
{
    public static LineString ToLineString(PolyLine line)
    {
        return new LineString(ToCoordinates(line));
    }

    /// <summary>
    /// The shell and holes become rings, closed by repeating their first point where they are open.
    /// </summary>
    public static Polygon ToPolygon(LorroZo.Core.Geo.Geometry.Polygon polygon)
    {
        return new Polygon(ToRing(polygon.Shell), polygon.Holes.Select(ToRing).ToArray());
    }

    private static LinearRing ToRing(PolyLine line)
    {
        List<Coordinate> coordinates = ToCoordinates(line);
        Coordinate first = coordinates[0], last = coordinates[coordinates.Count - 1];
        if (first.X != last.X || first.Y != last.Y)
            coordinates.Add(new Coordinate(first.X, first.Y));
        return new LinearRing(coordinates);
    }

    private static List<Coordinate> ToCoordinates(PolyLine line)
    {
        return line.Select(p => new Coordinate(p.Longitude, p.Latitude)).ToList();
    }
}

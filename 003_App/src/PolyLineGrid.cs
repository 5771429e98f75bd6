using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Point = LorroZo.Core.Geo.Geometry.Point;

/// <summary>
/// The nodes of a polyline sorted for snapping: rows keyed by latitude, each row keyed by
/// longitude. Nodes at the same position share one entry. Enumerated, it gives the nodes row by row.
/// </summary>
public sealed class PolyLineGrid : IEnumerable<Point>
{
    private readonly SortedList<double, SortedList<double, Point>> grid = new SortedList<double, SortedList<double, Point>>();

    public PolyLineGrid(IEnumerable<Point> polyLine)
    {
        if (polyLine == null)
            return;
        foreach (var point in polyLine)
            AddPoint(point);
    }

    public SortedList<double, SortedList<double, Point>> Grid => grid;

    public void AddPoint(Point point)
    {
        if (!grid.TryGetValue(point.Latitude, out var row))
            grid.Add(point.Latitude, row = new SortedList<double, Point>());
        row[point.Longitude] = point;
    }

    /// <summary>
    /// An empty row is dropped, so every row holds at least one node.
    /// </summary>
    public void RemovePoint(Point point)
    {
        if (!grid.TryGetValue(point.Latitude, out var row))
            return;
        row.Remove(point.Longitude);
        if (row.Count == 0)
            grid.Remove(point.Latitude);
    }

    public IEnumerator<Point> GetEnumerator()
    {
        return grid.Values.SelectMany(row => row.Values).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

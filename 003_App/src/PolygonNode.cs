/*
 * Node in a containment tree of depth-tagged polygons. Each node holds a clipper-based
 * PolygonShape for containment tests, a Polygon for extent and geometry, and optional tagged
 * polylines. SortAndLink arranges a flat list into a tree by sorting it and then attaching each
 * node under the deepest earlier node whose shape contains it. Minimum and maximum depth start at
 * DefaultDepth, and Marked is a three-state flag that callers read and set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using Views;
using IntPoint = ClipperLib.IntPoint;

public sealed partial class PolygonNode : IGeographicExtentProvider
{
    public readonly PolygonShape geometry;
    private List<PolygonNode> m_Children;
    private PolygonNode m_Parent;
    private List<Tuple<PolyLine, PolyLineRole>> m_PolyLineEntries;
    private Polygon m_Polygon;
    private GpsDepthPath.ePathType m_Type;
    private float m_MinimumDepth;
    private float m_MaximumDepth;
    private float m_Depth;
    private bool? m_Marked;
    //-----------------------------------------------------------
    public PolygonNode(float depth, List<IntPoint> outline, List<Tuple<PolyLine, PolyLineRole>> polyLines)
    {
        // Only entries whose role is the default are simplified with tolerance 0.5. The polygon is
        // then built from all entries, so it uses the simplified points.
        Depth = depth;
        SetMaximumDepth(DefaultDepth);
        SetMinimumDepth(DefaultDepth);
        geometry = new PolygonShape(outline);
        m_PolyLineEntries = polyLines;
        SimplifyPolyLines(0.5f);
        BuildPolygonFromPolyLines();
    }
    public PolygonNode(Polygon polygon, float depth)
    {
        Depth = depth;
        SetPolygon(polygon);
        SetMaximumDepth(DefaultDepth);
        SetMinimumDepth(DefaultDepth);
        // The containment shape uses the polygon's clipper form. The other constructors build it
        // from the outer ring only.
        geometry = new PolygonShape(polygon.PolygonAsClipperPolygon);
    }
    public PolygonNode(List<IntPoint> outer, List<List<IntPoint>> holes, float depth)
    {
        Depth = depth;
        SetMaximumDepth(DefaultDepth);
        SetMinimumDepth(DefaultDepth);
        SetFromPoints(outer, holes);
        geometry = new PolygonShape(outer);
    }
    //-----------------------------------------------------------
    public static float DefaultDepth = -10000f;

    /// <summary>
    /// Null when no polygon has been set.
    /// </summary>
    public GeographicExtent Extent => GetPolygon()?.Extent;

    /// <summary>
    /// Created on first access, so callers always get a list.
    /// </summary>
    public List<PolygonNode> GetChildren() => m_Children ?? (m_Children = new List<PolygonNode>());
    public PolygonNode GetParent() => m_Parent;
    public void SetParent(PolygonNode parent) => m_Parent = parent;

    public List<Tuple<PolyLine, PolyLineRole>> GetPolyLineEntries()
    {
        return m_PolyLineEntries ?? (m_PolyLineEntries = new List<Tuple<PolyLine, PolyLineRole>>());
    }
    public void SimplifyPolyLines(float tolerance)
    {
        GetPolyLines().ForEach(polyLine => polyLine.Simplify(tolerance));
    }
    public List<PolyLine> GetPolyLines()
    {
        return GetPolyLineEntries().Where(entry => entry.Item2 == default(PolyLineRole)).Select(entry => entry.Item1).ToList();
    }
    private void BuildPolygonFromPolyLines()
    {
        List<Point> points = new List<Point>();
        GetPolyLineEntries().ForEach(entry => points.AddRange(entry.Item1));
        // Joins the points of every entry, in entry order, into a single outer ring with no holes.
        SetPolygon(new Polygon(new PolyLine(points), (List<PolyLine>)null));
    }
    public Polygon GetPolygon() => m_Polygon;
    private void SetPolygon(Polygon polygon) => m_Polygon = polygon;

    public void SetFromPoints(List<IntPoint> outer, List<List<IntPoint>> holes)
    {
        SetPolygon(new Polygon(new PolyLine(outer), holes.Select(hole => new PolyLine(hole)).ToList()));
    }
    //-----------------------------------------------------------
    public GpsDepthPath.ePathType Type { get => m_Type; set => m_Type = value; }
    public float GetMinimumDepth() => m_MinimumDepth;
    public void SetMinimumDepth(float depth) => m_MinimumDepth = depth;
    public float GetMaximumDepth() => m_MaximumDepth;
    public void SetMaximumDepth(float depth) => m_MaximumDepth = depth;
    public float Depth { get => m_Depth; set => m_Depth = value; }
    //-----------------------------------------------------------
    public static void SortAndLink(List<PolygonNode> nodes)
    {
        if (nodes.Count == 0)
        {
            return;
        }
        foreach (PolygonNode node in nodes)
        {
            node.GetChildren().Clear();
        }
        nodes.Sort(new DescendingMpsComparer());
        for (int i = 0; i < nodes.Count; i++)
        {
            for (int j = i - 1; j >= 0; j--)
            {
                if (nodes[j].TryAdopt(nodes[i]))
                {
                    break;
                }
            }
        }
    }
    public bool? GetMarked() => m_Marked;
    public void SetMarked(bool? marked) => m_Marked = marked;

    /// <summary>
    /// A container first offers the candidate to its children, so that the candidate lands under
    /// the deepest containing descendant rather than directly here.
    /// </summary>
    private bool TryAdopt(PolygonNode candidate)
    {
        if (geometry.Contains(candidate.geometry))
        {
            if (GetChildren().Any(child => child.TryAdopt(candidate)))
            {
                return true;
            }
            candidate.AttachTo(this);
            return true;
        }
        return false;
    }
    private void AddChild(PolygonNode child)
    {
        if (!GetChildren().Contains(child))
        {
            GetChildren().Add(child);
            return;
        }
        // Adding the same child twice throws, with a message taken from the string table.
        throw new Exception(StringTable.Lookup(303953489));
    }
    private void AttachTo(PolygonNode parent)
    {
        parent.AddChild(this);
        SetParent(parent);
    }
    //-----------------------------------------------------------
    public static void AssignDepths(List<PolygonNode> nodes)
    {
        foreach (PolygonNode node in nodes)
        {
            if (node.GetParent() == null)
            {
                AssignDepths(node, 0);
            }
        }
    }
    private static void AssignDepths(PolygonNode node, int level)
    {
        foreach (PolygonNode child in node.GetChildren())
        {
            AssignDepths(child, level + 1);
        }
    }
}

public sealed partial class PolygonNode
{
    /// <summary>
    /// The kind of a traced run of a contour: Empty for a run through clear cells (the default,
    /// the one GetPolyLines returns), Unknown for a run along excluded or unpopulated cells.
    /// </summary>
    public enum PolyLineRole
    {
        Empty,
        Unknown
    }
}

public sealed partial class GridProjection
{
    /// <summary>
    /// Which corner of an image a point passed to ToScreenPoint stands for.
    /// </summary>
    public enum ProjectionOptions
    {
        TopLeft,
        BottomRight
    }
}

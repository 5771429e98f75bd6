/// <summary>
/// The side of a grid cell a contour enters or leaves by while it is traced; NA before the first
/// step and when the trace stops.
/// </summary>
internal enum Side
{
    NA,
    SideTop,
    SideBottom,
    SideLeft,
    SideRight
}

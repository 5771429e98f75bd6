/// <summary>
/// The two sizes a waypoint pin is drawn at.
/// </summary>
public enum MarkerSize
{
    NormalPin,
    LargePin
}

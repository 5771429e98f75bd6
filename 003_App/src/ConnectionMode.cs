/// <summary>
/// Which provider a serial connection feeds: depth, position, or both from one port.
/// </summary>
public enum ConnectionMode
{
    Depth,
    Positional,
    All
}

/// <summary>
/// A sealed MapDataException subtype whose only constructor passes a fixed message to its base.
/// </summary>
public sealed class DefaultTextResource : MapDataException
{
    public DefaultTextResource() : base("")
    {
    }
}

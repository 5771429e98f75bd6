/// <summary>
/// An exception whose message is fetched from the string table by a fixed key.
/// </summary>
public sealed class SecondaryMapAsset : MapDataException
{
    public SecondaryMapAsset() : base(StringTable.Lookup(303826406))
    {
    }
}

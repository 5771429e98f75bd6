/// <summary>
/// An exception whose message is fetched from the string table by a fixed key.
/// </summary>
public sealed class PrimaryMapAsset : MapDataException
{
    public PrimaryMapAsset() : base(StringTable.Lookup(303827245))
    {
    }
}

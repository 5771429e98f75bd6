/// <summary>
/// Exception whose message is a fixed entry looked up from the string table.
/// </summary>
public sealed class DefaultTrackSource : MapDataException
{
    public DefaultTrackSource()
        : base(StringTable.Lookup(303825434))
    {
    }
}

/// <summary>
/// Map-data exception whose message is a fixed string-table entry.
/// </summary>
public sealed class DefaultNamedItem3 : MapDataException
{
    public DefaultNamedItem3() : base(StringTable.Lookup(303827189))
    {
    }
}

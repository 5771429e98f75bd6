/// <summary>
/// Exception of the MapDataException kind whose message comes from one fixed string-table entry.
/// </summary>
public sealed class DefaultNamedItem2 : MapDataException
{
    public DefaultNamedItem2() : base(StringTable.Lookup(303828908))
    {
    }
}

/// <summary>
/// Map data exception whose message is read from the string table.
/// </summary>
public sealed class DefaultNamedEntry : MapDataException
{
    public DefaultNamedEntry() : base(StringTable.Lookup(303826009))
    {
    }
}

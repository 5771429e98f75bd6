/// <summary>
/// Map data exception whose message text comes from the lookup table.
/// </summary>
public sealed class StringKeyedDefault : MapDataException
{
    public StringKeyedDefault() : base(StringTable.Lookup(303826367))
    {
    }
}

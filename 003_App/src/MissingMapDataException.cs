/// <summary>
/// Map data exception whose message is a fixed string-table entry.
/// </summary>
public sealed class MissingMapDataException : MapDataException
{
    public MissingMapDataException() : base(StringTable.Lookup(303826980))
    {
    }
}

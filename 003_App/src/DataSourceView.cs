/// <summary>
/// Exception type whose message comes from a fixed string table entry.
/// </summary>
public sealed class DataSourceView : MapDataException
{
    public DataSourceView() : base(StringTable.Lookup(303826048))
    {
    }
}

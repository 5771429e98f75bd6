/// <summary>
/// Configuration type built from a fixed string table entry.
/// </summary>
public sealed class TrackListView : ConfigBase
{
    public TrackListView() : base(StringTable.Lookup(303827899))
    {
    }
}

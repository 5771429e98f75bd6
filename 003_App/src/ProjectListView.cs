/// <summary>
/// Exception type whose message is taken from a string table entry.
/// </summary>
public sealed class ProjectListView : MapDataException
{
    public ProjectListView() : base(StringTable.Lookup(303825366))
    {
    }
}

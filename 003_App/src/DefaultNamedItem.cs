/// <summary>
/// Exception derived from MapDataException whose message comes from the string table under a fixed
/// key.
/// </summary>
public sealed class DefaultNamedItem : MapDataException {
    public DefaultNamedItem() : base(StringTable.Lookup(303825326)) {
    }
}

/// <summary>
/// A map data exception whose message is looked up from the string table.
/// </summary>
public sealed class NamedLayerStub : MapDataException {
	public NamedLayerStub() : base(StringTable.Lookup(303826497)) {
	}
}

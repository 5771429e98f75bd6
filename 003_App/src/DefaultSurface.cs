/// <summary>
/// Exception type whose message is a fixed entry read from the string table.
/// </summary>
public sealed class DefaultSurface : MapDataException
{
	public DefaultSurface()
		: base(StringTable.Lookup(303826759))
	{
	}
}

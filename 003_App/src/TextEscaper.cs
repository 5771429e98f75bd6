/// <summary>
/// Replaces one fixed substring with another, and returns null for null input.
/// </summary>
public sealed class TextEscaper
{
	public static string Sanitize(string text)
	{
		return text?.Replace(StringTable.Lookup(303935596), StringTable.Lookup(303912621));
	}
}

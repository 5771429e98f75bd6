/// <summary>
/// Stand-in for the hidden-string members of LocalizedStrings: each returns a placeholder made
/// from the key and decodes nothing.
/// </summary>
internal sealed partial class LocalizedStrings
{
    internal static string Get(int id)
    {
        return StringTable.Lookup(id);
    }

    internal static string Lookup(int id)
    {
        return StringTable.Lookup(id);
    }
}

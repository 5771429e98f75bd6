/// <summary>
/// Stand-in for the program's hidden resource strings: every member returns a placeholder made
/// from the key and decodes nothing.
/// </summary>
public static class ResourceStrings
{
    public static string Get(int id)
    {
        return StringTable.Lookup(id);
    }

    public static string GetString(int id)
    {
        return StringTable.Lookup(id);
    }

    public static string Lookup(int id)
    {
        return StringTable.Lookup(id);
    }
}

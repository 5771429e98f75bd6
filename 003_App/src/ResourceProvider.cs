/// <summary>
/// Stand-in for the program's hidden resource provider: it returns a placeholder made from the
/// key and decodes nothing.
/// </summary>
public static class ResourceProvider
{
    public static string GetString(string key)
    {
        return StringTable.Lookup(key);
    }
}

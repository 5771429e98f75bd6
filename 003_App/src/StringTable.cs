using System.Globalization;

/// <summary>
/// Stand-in for the program's hidden string table: every member returns a placeholder made from
/// the key and decodes nothing.
/// </summary>
public static class StringTable
{
    public static string Lookup(int id)
    {
        return "#" + id.ToString(CultureInfo.InvariantCulture);
    }

    public static string Lookup(string key)
    {
        return "#" + key;
    }

    public static string Get(int id)
    {
        return Lookup(id);
    }

    public static string GetString(int id)
    {
        return Lookup(id);
    }
}

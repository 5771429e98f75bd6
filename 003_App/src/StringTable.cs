using System.Globalization;

/// <summary>
/// Stand-in for the program's hidden string table: it returns a placeholder made from the key and
/// decodes nothing.
/// </summary>
public static class StringTable
{
    public static string Lookup(int id)
    {
        return "#" + id.ToString(CultureInfo.InvariantCulture);
    }
}

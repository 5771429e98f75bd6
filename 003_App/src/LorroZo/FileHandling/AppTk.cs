namespace LorroZo.FileHandling
{
    /// <summary>
    /// Stand-in for the program's hidden resource strings: it returns a placeholder made from the
    /// key and decodes nothing.
    /// </summary>
    public static class AppTk
    {
        public static string get_res_string(string key)
        {
            return StringTable.Lookup(key);
        }
    }
}

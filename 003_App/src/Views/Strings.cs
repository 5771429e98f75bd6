namespace Views
{
    /// <summary>
    /// Stand-in for the program's hidden resource strings: each member returns a placeholder made
    /// from its name and decodes nothing.
    /// </summary>
    internal static class Strings
    {
        public static string Ok => StringTable.Lookup(nameof(Ok));

        public static string HelpFileNamePropertyName => StringTable.Lookup(nameof(HelpFileNamePropertyName));

        public static string HelpContextIDPropertyName => StringTable.Lookup(nameof(HelpContextIDPropertyName));

        public static string ConnectionNotification => StringTable.Lookup(nameof(ConnectionNotification));

        public static string ConnectionFailed => StringTable.Lookup(nameof(ConnectionFailed));

        public static string CheckConnectionString => StringTable.Lookup(nameof(CheckConnectionString));
    }
}

namespace LorroZo.Models
{
    /// <summary>
    /// Stand-in for the program's translated names of the user map groups: every member returns a
    /// placeholder made from its key and decodes nothing.
    /// </summary>
    public sealed class Translation
    {
        public static readonly Translation Instance = new Translation();

        public string Hardness => StringTable.Lookup(nameof(Hardness));

        public string Island => StringTable.Lookup(nameof(Island));

        public string Polygons => StringTable.Lookup(nameof(Polygons));

        public string ProfilePaths => StringTable.Lookup(nameof(ProfilePaths));

        public string IslandOutline => StringTable.Lookup(nameof(IslandOutline));

        public string Shoreline => StringTable.Lookup(nameof(Shoreline));

        public string CustomPaths => StringTable.Lookup(nameof(CustomPaths));

        public string CustomPoints => StringTable.Lookup(nameof(CustomPoints));
    }
}

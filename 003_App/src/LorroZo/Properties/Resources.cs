namespace LorroZo.Properties
{
    /// <summary>
    /// Stand-in for the program's hidden resource strings: every member returns a placeholder made
    /// from its name and decodes nothing.
    /// </summary>
    internal static class Resources
    {
        internal static string P600ContentViewmodelFormatDescription => "#" + nameof(P600ContentViewmodelFormatDescription);
    }
}

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The kinds of map colour palette; a palette names its kind by the member's name.
    /// </summary>
    public enum eMapColourPaletteType
    {
        KikuanaRGB
    }
}

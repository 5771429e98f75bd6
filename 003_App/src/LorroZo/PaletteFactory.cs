using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The palettes the program knows, found by their unique identifier.
/// </summary>
public static class PaletteFactory
{
    private static readonly List<ColorPalette> palettes = new List<ColorPalette>();

    public static IEnumerable<ColorPalette> AvailablePalettes()
    {
        return palettes;
    }

    /// <summary>The first known palette; null while none is known.</summary>
    public static ColorPalette DefaultPalette()
    {
        return palettes.FirstOrDefault();
    }

    /// <summary>
    /// The palette with this identifier, else the one with the fallback identifier, else null.
    /// </summary>
    public static ColorPalette FindPalette(string identifier, string fallbackIdentifier)
    {
        return palettes.FirstOrDefault(p => p.UniqueIdentifier == identifier)
               ?? palettes.FirstOrDefault(p => p.UniqueIdentifier == fallbackIdentifier);
    }
}

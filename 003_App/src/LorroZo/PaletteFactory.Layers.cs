using System.Linq;
using LorroZo.Models.ProjectLayers;

/// <summary>
/// The palettes new map layers start with. AT5 layers colour by device colour indices, so they take
/// a device-colour palette where there is one.
/// </summary>
public static partial class PaletteFactory
{
    /// <summary>
    /// The default depth palette, or under AT5 the first device-colour palette; the default depth
    /// palette again when there is none.
    /// </summary>
    public static ColorPalette GetIsobathColor(MapLayer.eVectorColourScheme scheme)
    {
        return (scheme == MapLayer.eVectorColourScheme.AT5 ? palettes.OfType<LowranceColourPalette>().FirstOrDefault() : null) ?? DefaultPalette();
    }

    /// <summary>
    /// The hardness palette in device colours: the first device-colour palette, or the default
    /// hardness palette when there is none.
    /// </summary>
    public static ColorPalette GetHardnessT1Color()
    {
        return palettes.OfType<LowranceColourPalette>().FirstOrDefault() ?? Get_HardnessPalette();
    }
}

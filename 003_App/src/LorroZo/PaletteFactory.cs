using System.Collections.Generic;
using System.Linq;
using LorroZo;
using LorroZo.Core;

/// <summary>
/// The palettes the program knows, found by their unique identifier, and the default palette for
/// each use, named by a DefaultPalettes.
/// </summary>
public static partial class PaletteFactory
{
    private static readonly NotifyingCollection<ColorPalette> palettes = new NotifyingCollection<ColorPalette>();

    /// <summary>
    /// The palette names of each use: the user's settings, else the program's own defaults.
    /// </summary>
    private static DefaultPalettes Defaults => SettingsStore.GetDefaultPalettes() ?? new DefaultPalettes();

    /// <summary>Every known palette, for the lists that offer a depth palette.</summary>
    public static NotifyingCollection<ColorPalette> DepthPalettes => palettes;

    public static IEnumerable<ColorPalette> AvailablePalettes()
    {
        return palettes;
    }

    /// <summary>The default map palette, else the first known palette; null while none is known.</summary>
    public static ColorPalette DefaultPalette()
    {
        return FindPalette(Defaults.DefaultPalette, null) ?? palettes.FirstOrDefault();
    }

    public static ColorPalette DefaultTrackPalette => FindPalette(Defaults.DefaultTrackPalette, PaletteManager.DEFAULT_3D_BOAT_TRACK_PALETTE);

    public static ColorPalette Get_HardnessPalette()
    {
        return FindPalette(Defaults.DefaultHardnessPalette, PaletteManager.DEFAULT_HARDNESS_PALETTE);
    }

    public static ColorPalette GetPrimarySonarPalette()
    {
        return FindPalette(Defaults.DefaultPrimarySonarPalette, PaletteManager.DEFAULT_PRIMARY_SONAR_PALETTE);
    }

    public static ColorPalette GetSecondarySonarPalette()
    {
        return FindPalette(Defaults.DefaultSecondarySonarPalette, PaletteManager.DEFAULT_PRIMARY_SONAR_PALETTE);
    }

    public static ColorPalette GetSidescanPalette()
    {
        return FindPalette(Defaults.DefaultSSSonarPalette, PaletteManager.DEFAULT_STRUCTURESCAN_SONAR_PALETTE);
    }

    public static ColorPalette GetDownscanPalette()
    {
        return FindPalette(Defaults.DefaultDSSonarPalette, PaletteManager.DEFAULT_STRUCTURESCAN_SONAR_PALETTE);
    }

    /// <summary>
    /// The default palette of a sonar channel; the sidescan channels share the sidescan palette.
    /// </summary>
    public static ColorPalette GetChannelPalette(eSonarChannel channel)
    {
        switch (channel)
        {
            case eSonarChannel.Primary:
                return GetPrimarySonarPalette();
            case eSonarChannel.Secondary:
                return GetSecondarySonarPalette();
            case eSonarChannel.Downscan:
                return GetDownscanPalette();
            default:
                return GetSidescanPalette();
        }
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

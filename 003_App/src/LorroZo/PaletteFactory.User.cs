using System.Collections.Generic;

/// <summary>
/// The user's own palettes, kept in the user settings.
/// </summary>
public static partial class PaletteFactory
{
    public static readonly UserPaletteStore user_pal_dao;

    public static IEnumerable<ColorPalette> UserPalettes => user_pal_dao.Palettes;

    /// <summary>Writes the user palettes to the user settings.</summary>
    public static void PersistCustomPalettes()
    {
        user_pal_dao.Persist();
    }

    /// <summary>Reads the user palettes again, after the user settings were replaced.</summary>
    public static void Reload()
    {
        user_pal_dao.Load();
    }
}

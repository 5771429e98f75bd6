using System.Linq;
using System.Windows.Media;
using LorroZo.ViewModels;

/// <summary>
/// The built-in palettes, known by the PaletteManager.DEFAULT_* identifiers; the default depth
/// palette comes first, the user's own palettes after them.
/// </summary>
public static partial class PaletteFactory
{
    static PaletteFactory()
    {
        palettes.Add(BuiltIn(PaletteManager.DEFAULT_3D_DEPTH_PALETTE, Colors.Blue, Colors.Red));
        palettes.Add(BuiltIn(PaletteManager.DEFAULT_3D_BOAT_TRACK_PALETTE, Colors.DarkBlue, Colors.Yellow));
        palettes.Add(BuiltIn(PaletteManager.DEFAULT_HARDNESS_PALETTE, Colors.Red, Colors.Green));
        palettes.Add(BuiltIn(PaletteManager.DEFAULT_PRIMARY_SONAR_PALETTE, Colors.White, Colors.Black));
        palettes.Add(BuiltIn(PaletteManager.DEFAULT_STRUCTURESCAN_SONAR_PALETTE, Colors.Gold, Colors.Black));
        user_pal_dao = new UserPaletteStore(palettes);
    }

    /// <summary>The palettes made of colours, for lists that need a palette's colours.</summary>
    public static NotifyingCollection<ColorPalette> RGBPalettes
    {
        get
        {
            var rgb = new NotifyingCollection<ColorPalette>();
            foreach (var palette in palettes.OfType<RGBDepthPalette>())
                rgb.Add(palette);
            return rgb;
        }
    }

    /// <summary>The first colour is the deep end, as the palette's stops run.</summary>
    private static ColorPalette BuiltIn(string identifier, Color deepColour, Color shallowColour)
    {
        return new RGBDepthPalette(deepColour, shallowColour, identifier) { FriendlyName = identifier };
    }
}

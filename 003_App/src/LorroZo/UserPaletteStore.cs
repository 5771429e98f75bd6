using System.Collections.Generic;
using System.Linq;
using LorroZo;
using LorroZo.FileHandling.Lowrance;
using LorroZo.ViewModels;

/// <summary>
/// The user's own palettes: read from the user settings into the list of known palettes, after
/// the built-in ones, and written back on request.
/// </summary>
public sealed class UserPaletteStore
{
    private readonly NotifyingCollection<ColorPalette> _known;
    private readonly List<ColorPalette> _palettes = new List<ColorPalette>();

    public UserPaletteStore(NotifyingCollection<ColorPalette> known)
    {
        _known = known;
        Load();
    }

    public IEnumerable<ColorPalette> Palettes => _palettes;

    /// <summary>Replaces the user palettes, in the known list too, with these.</summary>
    public void save_all(List<ColorPalette> palettes)
    {
        foreach (ColorPalette palette in _palettes)
            _known.Remove(palette);
        _palettes.Clear();
        _palettes.AddRange(palettes);
        foreach (ColorPalette palette in _palettes)
            _known.Add(palette);
    }

    /// <summary>Reads the user palettes from the user settings again.</summary>
    public void Load()
    {
        var saved = AppState.GetUserPalettes();
        save_all(saved == null ? new List<ColorPalette>() : saved.UserPalettes.Select(FromSaved).Where(p => p != null).ToList());
    }

    /// <summary>Writes the user palettes to the user settings.</summary>
    public void Persist()
    {
        var collection = new PaletteCollection();
        foreach (ColorPalette palette in _palettes)
        {
            if (palette is RGBDepthPalette rgb)
                collection.UserPalettes.Add(new UserPalette(rgb));
            else if (palette is LowranceColourPalette at5)
                collection.UserPalettes.Add(new AT5UserPalette(at5));
        }
        AppState.SetUserPalettes(collection);
    }

    private static ColorPalette FromSaved(IUserPalette saved)
    {
        ColorPalette palette;
        if (saved is UserPalette rgb)
            palette = new RGBDepthPalette(rgb.Palette, saved.unique_identifier)
            {
                OutOfRangeMinColour = rgb.MinDepthColour == null ? null : new ColourStop2(rgb.MinDepthColour.Value),
                OutOfRangeMaxColour = rgb.MaxDepthColour == null ? null : new ColourStop2(rgb.MaxDepthColour.Value)
            };
        else if (saved is AT5UserPalette at5)
            palette = new LowranceColourPalette(at5.Palette, saved.unique_identifier)
            {
                OutOfRangeMinColour = at5.MinDepthColour == null ? null : new LowranceColorItem(new lowrance_color(at5.MinDepthColour.Value)),
                OutOfRangeMaxColour = at5.MaxDepthColour == null ? null : new LowranceColorItem(new lowrance_color(at5.MaxDepthColour.Value))
            };
        else
            return null;
        palette.FriendlyName = saved.FriendlyName;
        palette.Units = saved.Units;
        palette.IsFixedDepth = saved.FixedDepth;
        palette.FixedMinDepth = saved.MinDepth;
        palette.FixedMaxDepth = saved.MaxDepth;
        return palette;
    }
}

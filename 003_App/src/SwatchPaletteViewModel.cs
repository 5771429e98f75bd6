using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A user palette edited as a row of colour swatches, one a stop with room for new stops, and one
/// for each out-of-range colour. The edits go to a copy of the palette until CopyToTarget.
/// </summary>
public abstract class SwatchPaletteViewModel : DepthPalette
{
    /// <summary>The fewest swatches shown, so that an empty palette can be given stops.</summary>
    private const int SwatchCount = 16;

    private readonly ColorPalette _original;
    private readonly ColourSwatchBase _minDepthColor;
    private readonly ColourSwatchBase _maxDepthColor;

    protected SwatchPaletteViewModel(ColorPalette palette) : base(palette)
    {
        _original = palette;
        currentPalette = (ColorPalette)palette.Clone();
        _minDepthColor = CreateSwatch(currentPalette.OutOfRangeMinColour);
        _maxDepthColor = CreateSwatch(currentPalette.OutOfRangeMaxColour);
        LoadSwatches(currentPalette.Palette);
    }

    protected abstract ColourSwatchBase CreateSwatch(IColouredItem colour);

    public override ColourSwatchBase MinDepthColor => _minDepthColor;

    public override ColourSwatchBase MaxDepthColor => _maxDepthColor;

    private void LoadSwatches(IEnumerable<IColouredItem> colours)
    {
        SelectedColors.Clear();
        foreach (IColouredItem colour in colours)
            SelectedColors.Add(CreateSwatch(colour));
        while (SelectedColors.Count < SwatchCount)
            SelectedColors.Add(CreateSwatch(null));
    }

    /// <summary>Starts the palette from the stops of the chosen one.</summary>
    protected override void SavePalette(ColorPalette InPalette, string CurrentPalette)
    {
        currentPalette.set_colors(InPalette.Palette);
        LoadSwatches(currentPalette.Palette);
    }

    protected override void ClearColours()
    {
        foreach (ColourSwatchBase swatch in SelectedColors)
            swatch.SelectedColor = null;
    }

    /// <summary>Goes back to the stops the palette had when the editor opened.</summary>
    protected override void OnHomeAction()
    {
        SavePalette(_original, _original.UniqueIdentifier);
    }

    protected override IEnumerable<IColouredItem> GetDepthColoursFromCollection()
    {
        return SelectedColors.Where(s => s.Populated).Select(s => s.SelectedColor).ToList();
    }
}

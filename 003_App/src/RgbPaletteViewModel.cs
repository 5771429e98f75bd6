/// <summary>
/// Edits a user RGB palette; each swatch takes any colour.
/// </summary>
public sealed class RgbPaletteViewModel : SwatchPaletteViewModel
{
    public RgbPaletteViewModel(LorroZo.ViewModels.RGBDepthPalette palette) : base(palette)
    {
    }

    protected override ColourSwatchBase CreateSwatch(IColouredItem colour)
    {
        return new Views.ColorPickerViewModel(this, colour);
    }
}

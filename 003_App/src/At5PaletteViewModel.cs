/// <summary>
/// Edits a user AT5 palette; its swatches hold chart-plotter colours.
/// </summary>
public sealed class At5PaletteViewModel : SwatchPaletteViewModel
{
    public At5PaletteViewModel(LowranceColourPalette palette) : base(palette)
    {
    }

    protected override ColourSwatchBase CreateSwatch(IColouredItem colour)
    {
        return new LowranceColourSwatch(this, colour);
    }
}

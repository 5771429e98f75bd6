/// <summary>
/// A swatch of an AT5 palette, holding one chart-plotter colour or none.
/// </summary>
public sealed class LowranceColourSwatch : ColourSwatchBase
{
    public LowranceColourSwatch(DepthPalette palette, IColouredItem colour) : base(palette, colour)
    {
    }

    public override bool Populated => SelectedColor != null;
}

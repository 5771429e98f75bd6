using System.Globalization;
using System.Windows.Media;
using LorroZo.FileHandling.Lowrance;

/// <summary>
/// A colour from the AT5 device palette, known by its palette id; its stored reference is 'A'
/// followed by the id.
/// </summary>
public sealed class LowranceColourItem : IColourSource
{
    public LowranceColourItem(int id)
    {
        LowranceColor = new lowrance_color(id);
    }

    public lowrance_color LowranceColor { get; }

    public Color Colour => LowranceColor.Color;

    public static LowranceColourItem Parse(string text)
    {
        return new LowranceColourItem(int.Parse(text, CultureInfo.InvariantCulture));
    }

    public IColourSource Clone()
    {
        return new LowranceColourItem(LowranceColor.Id);
    }

    public override string ToString()
    {
        return "A" + LowranceColor.Id.ToString(CultureInfo.InvariantCulture);
    }
}

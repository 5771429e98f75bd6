using System.Windows.Media;

/// <summary>
/// A plain RGB colour; its stored reference is 'R' followed by the colour as #AARRGGBB.
/// </summary>
public sealed class BitmapVectorColour : IColourSource
{
    public BitmapVectorColour(Color colour)
    {
        Colour = colour;
    }

    public Color Colour { get; }

    public static BitmapVectorColour Parse(string text)
    {
        return new BitmapVectorColour((Color)ColorConverter.ConvertFromString(text));
    }

    public IColourSource Clone()
    {
        return new BitmapVectorColour(Colour);
    }

    public override string ToString()
    {
        return "R" + Colour.ToString();
    }
}

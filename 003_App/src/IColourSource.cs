using System.Windows.Media;

/// <summary>
/// A colour that a line style carries for its fill or outline. ToString gives the stored reference
/// that AssetReferenceParser.ParseReference reads back: one letter for the kind, then the colour.
/// </summary>
public interface IColourSource
{
    Color Colour { get; }

    IColourSource Clone();

    string ToString();
}

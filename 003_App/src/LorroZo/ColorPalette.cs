/// <summary>
/// A depth palette, known by its unique identifier, that gives a colour for a depth within a
/// range.
/// </summary>
public abstract class ColorPalette
{
    protected ColorPalette(string identifier)
    {
        UniqueIdentifier = identifier;
    }

    public string UniqueIdentifier { get; }

    public abstract IColourSource VectorColourForDepth(double depth, double maxDepth, double minDepth);
}

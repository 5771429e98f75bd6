/*
 * Wraps a lowrance_color so it can act as a coloured item: the brush and colour come from the
 * wrapped value, a null value gives a null brush and a transparent colour, and GetStyle turns its
 * Id into a LowranceColourItem colour source.
 */
using System;
using System.Windows.Media;
using LorroZo.FileHandling.Lowrance;

public sealed class LowranceColorItem : IColouredItem, ICloneable
{
    private lowrance_color _lowranceColor;

    public LowranceColorItem(lowrance_color a)
    {
        LowranceColor = a;
    }

    public Brush CreateBrush()
    {
        return LowranceColor?.BackgroundBrush;
    }

    public Color Color
    {
        get
        {
            return LowranceColor?.Color ?? Colors.Transparent;
        }
    }

    public IColourSource GetStyle()
    {
        if (LowranceColor == null)
        {
            return null;
        }

        return new LowranceColourItem(LowranceColor.Id);
    }

    /// <summary>
    /// The clone holds the same lowrance_color reference, not a copy of it.
    /// </summary>
    public object Clone()
    {
        return new LowranceColorItem(LowranceColor);
    }

    public lowrance_color LowranceColor
    {
        get
        {
            return _lowranceColor;
        }
        set
        {
            _lowranceColor = value;
        }
    }
}

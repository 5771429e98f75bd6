/*
 * Colour stop holding one colour. It hands out a frozen solid brush, built lazily and cached, and
 * a style wrapping the same colour. Cloning copies only the colour.
 */
using System;
using System.Windows.Media;

public sealed class ColourStop2 : IColouredItem, ICloneable
{
    private Brush brush;
    private Color color;

    public ColourStop2(Color c)
    {
        Color = c;
    }

    public Brush CreateBrush()
    {
        // Built on the first call and then cached, so every later call returns the same frozen
        // instance.
        if (brush == null)
        {
            brush = new SolidColorBrush(Color);
            brush.Freeze();
        }
        return brush;
    }

    public Color Color
    {
        get => color;
        set => color = value;
    }

    public IColourSource GetStyle()
    {
        return new BitmapVectorColour(Color);
    }

    public object Clone()
    {
        return new ColourStop2(Color);
    }
}

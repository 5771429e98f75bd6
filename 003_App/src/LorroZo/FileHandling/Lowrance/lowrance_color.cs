/*
 * Wraps a colour id, its eLowranceColor compatibility value and an opaque WPF colour unpacked from
 * a 24-bit RGB integer, with a frozen brush built on first use.
 */
using System;
using System.Windows.Media;

namespace LorroZo.FileHandling.Lowrance
{
  [Serializable]
  public sealed class lowrance_color
  {
    private readonly Color _color;
    protected Brush _brush;

    /// <summary>
    /// Leaves Color at default(Color), with all channels zero, and leaves Compatibility at its
    /// default.
    /// </summary>
    public lowrance_color(int id)
    {
      this.Id = id;
    }

    public lowrance_color(int id, int rgb, eLowranceColor compatibility)
    {
      this.Compatibility = compatibility;
      // The masks pick out the red, green and blue bytes, and alpha is fixed at 255; for example,
      // rgb 0x336699 gives R 0x33, G 0x66 and B 0x99.
      this._color = Color.FromArgb(byte.MaxValue, (byte) ((rgb & 16711680) >> 16), (byte) ((rgb & 65280) >> 8), (byte) rgb);
      this.Id = id;
    }

    public eLowranceColor Compatibility { get; }

    public Color Color => this._color;

    public Brush BackgroundBrush
    {
      get
      {
        // The brush is built once and reused. Freeze makes it unmodifiable so it can be shared and
        // read from other threads.
        if (this._brush != null)
          return this._brush;
        this._brush = new SolidColorBrush(this._color);
        this._brush.Freeze();
        return this._brush;
      }
    }

    public int Id { get; }
  }
}

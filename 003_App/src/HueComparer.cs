/*
 * Orders colors by hue only, copying each into a System.Drawing.Color with full alpha so GetHue
 * gives 0 to 360 degrees; colors of equal hue but different brightness compare as equal.
 */
using System.Collections.Generic;
using LorroZo.FileHandling.Lowrance;

public sealed class HueComparer : IComparer<lowrance_color>
{
    public HueComparer()
    {
    }

    public int Compare(lowrance_color x, lowrance_color y)
    {
        global::System.Windows.Media.Color color = x.Color;
        global::System.Windows.Media.Color color2 = y.Color;
        global::System.Drawing.Color color3 = global::System.Drawing.Color.FromArgb(255, (int)color.R, (int)color.G, (int)color.B);
        global::System.Drawing.Color color4 = global::System.Drawing.Color.FromArgb(255, (int)color2.R, (int)color2.G, (int)color2.B);

        return color3.GetHue().CompareTo(color4.GetHue());
    }
}

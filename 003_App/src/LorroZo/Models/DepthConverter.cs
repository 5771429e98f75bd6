using System;

namespace LorroZo.Models
{
    /// <summary>
    /// Between a depth in centimetres and the whole number a depth grid cell holds: the cell holds
    /// the depth rounded to the nearest centimetre.
    /// </summary>
    public static class DepthConverter
    {
        public static int convert(double depth_cm)
        {
            return (int) Math.Round(depth_cm);
        }

        public static float convert(int value)
        {
            return value;
        }
    }
}

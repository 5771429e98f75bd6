/*
 * Converts coordinate pairs between geographic and Mercator form in place, overwriting the input
 * array.
 */
using System;

/// <summary>
/// Collection of utility functions related to the Mercator projection
/// </summary>
public sealed class MercatorProjection
{
    /// <summary>
    /// Treats the array as interleaved x,y pairs in radians; length counts pairs, so at least
    /// 2*length values are needed. x is kept and y becomes ln(tan(π/4 + y/2)), e.g. 0 maps to ln(1)
    /// = 0.
    /// </summary>
    public static void ProjectMercator(double[] source, int sourceOffset, int length)
    {
        for (int i = 0; i < length; i++)
        {
            int sourceOffsetX = (i * 2) + 0;
            int sourceOffsetY = (i * 2) + 1;

            int offsetX = (i * 2) + 0;
            int offsetY = (i * 2) + 1;

            // the poles are NaN in mercator;
            if (Math.Abs(Math.Abs(source[sourceOffsetY]) - Math.PI / 2) <= 1e-10)
            {
                source[offsetX] = double.NaN;
                source[offsetY] = double.NaN;
            }
            else
            {
                double x = source[sourceOffsetY];
                source[offsetX] = source[sourceOffsetX];
                source[offsetY] = Math.Log(Math.Tan(Math.PI / 4 + 0.5 * x));
            }
        }
    }

    /// <summary>
    /// Inverse of ProjectMercator: y becomes π/2 − 2·atan(exp(−y)), so 0 maps back to π/2 − 2·π/4 =
    /// 0; x is unchanged.
    /// </summary>
    public static void UnprojectMercator(double[] source, int sourceOffset, int length)
    {
        for (int i = 0; i < length; i++)
        {
            int offsetX = (i * 2) + 0;
            int offsetY = (i * 2) + 1;

            int sourceOffsetX = (i * 2) + 0;
            int sourceOffsetY = (i * 2) + 1;

            source[offsetY] = (0.5 * Math.PI) - (2.0 * Math.Atan(Math.Exp(-source[sourceOffsetY])));
            source[offsetX] = source[sourceOffsetX];
        }
    }


}

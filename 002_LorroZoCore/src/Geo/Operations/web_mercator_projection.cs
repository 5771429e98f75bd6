/*
 * Converts arrays of interleaved value pairs in place between angles and spherical Mercator
 * values, in radians and with no Earth-radius scaling. Each pair sits at indices 2i and 2i+1
 * counted from index 0; the even value is copied unchanged and only the odd value is transformed,
 * so the two methods undo each other for the odd value.
 */
using System;

namespace LorroZo.Core.Geo.Operations
{
    public class web_mercator_projection
    {
        public web_mercator_projection()
        {
        }

        public static void TransformForward(double[] lp, int start_point, int numPoints)
        {
            /* Forward equations--mapping lat,long to x,y
                --------------------------------------------------------------------*/
            for (int i = 0; i < numPoints; i++)
            {
                //add 1 for longitude
                int lpLongOffset = (i * 2 + 1);
                int lpLatOffset = ((i) * 2);
                int xyYOffset = ((i) * 2 + 1);
                int xyXOffset = ((i) * 2);

                // An odd value within 1e-10 of plus or minus pi/2 has no finite Mercator value, so
                // both entries of that pair become NaN.
                if (Math.Abs(Math.Abs(lp[lpLongOffset]) - Math.PI / 2) <= 1.0e-10)
                {
                    lp[xyXOffset] = double.NaN;
                    lp[xyYOffset] = double.NaN;
                }
                else
                {
                    double theta = lp[lpLongOffset];
                    lp[xyXOffset] = lp[lpLatOffset];
                    // Example: an odd value of pi/4 becomes ln(tan(3pi/8)), about 0.8814.
                    lp[xyYOffset] = Math.Log(Math.Tan(Math.PI / 4 + .5 * theta));
                }
            }
        }

        public static void TransformInverse(double[] xy, int start_point, int numPoints)
        {
            for (int i = 0; i < numPoints; i++)
            {
                int lpLongOffset = (i * 2 + 1);
                int lpLatOffset = ((i) * 2);
                int xyYOffset = ((i) * 2 + 1);
                int xyXOffset = ((i) * 2);

                // Undoes the forward formula: 0.8814 gives pi/2 - 2 atan(e^-0.8814), which is back
                // to about pi/4.
                xy[lpLongOffset] = (Math.PI / 2 - 2 * Math.Atan(Math.Exp(-xy[xyYOffset])));
                xy[lpLatOffset] = xy[xyXOffset];
            }
        }
    }
}

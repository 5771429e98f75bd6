/*
 * Applies the spherical Mercator formulas on a unit sphere to interleaved coordinate pairs in
 * radians, rewriting each pair in the same array: TransformForward maps (longitude, latitude) to
 * (x, y), and TransformInverse maps back.
 */
using System;

namespace LorroZo.Core.Geo.Projections
{
    public class web_mercator_projection
    {
        /// <summary>
        /// Longitude and x share slot 0 and latitude and y share slot 1, so each result overwrites
        /// its own source pair.
        /// </summary>
        private const int LAMBDA = 0;

        private const int PHI = 1;

        private const int X = 0;

        private const int Y = 1;

        private const double HALF_PI = Math.PI / 2;
        private const double FORT_PI = Math.PI / 4.0;
        private const double TWO_PI = Math.PI * 2.0;
        private const double EPS10 = 1.0e-10;

        public static void TransformForward(double[] lp, int start_point, int numPoints)
        {
            for (var i = 0; i < numPoints; i++)
            {
                var y_index     = (i * 2) + PHI;
                var lon_index   = (i * 2) + LAMBDA;
                var x_index     = (i * 2) + X;
                var proj_y_index= (i * 2) + Y;
                // Within 1e-10 radians of a pole the log of the tangent diverges, so both outputs
                // become NaN.
                if (Math.Abs((Math.Abs((lp[y_index])) - HALF_PI)) <= EPS10)
                {
                    lp[x_index] = double.NaN;
                    lp[proj_y_index] = double.NaN;
                }
                else
                {
                    var y = lp[y_index];
                    lp[x_index] = lp[lon_index];
                    // Latitude 0 gives ln(tan(π/4)) = ln 1 = 0; x is the longitude unchanged.
                    lp[proj_y_index] = Math.Log(Math.Tan(FORT_PI + 0.5 * y));
                }
            }
        }

        public static void TransformInverse(double[] xy, int start_point, int numPoints)
        {
            for (var i = 0; i < numPoints; i++)
            {
                var y_index     = (i * 2) + PHI;
                var lon_index   = (i * 2) + LAMBDA;
                var x_index     = (i * 2) + X;
                var proj_y_index= (i * 2) + Y;
                var y = xy[proj_y_index];
                // Reverses the forward formula: y = 0 gives π/2 − 2·atan(1) = 0.
                xy[y_index] = HALF_PI - 2 * Math.Atan(Math.Exp(-y));
                xy[lon_index] = xy[x_index];
            }
        }
    }
}

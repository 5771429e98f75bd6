/*
 * Projects longitude/latitude pairs in radians to spherical Mercator x/y on a unit sphere and
 * back, overwriting the same flat array. Pair i sits at index 2i (longitude or x) and 2i+1
 * (latitude or y), counted from the start of the array.
 */
using System;

namespace LorroZo.Core.Geo
{
    /// <summary>
    /// Project  a GPSCoordinate into x/y world coordinates.
    /// See http://en.wikipedia.org/wiki/Mercator_projection#Derivation_of_the_Mercator_projection
    /// </summary>
	public class web_mercator_projection
	{
		#region Public Methods (2)
        public web_mercator_projection()
        {
        }
		public static void TransformForward(double[] lp /* lp.lambda/long,lp.phi/latitude */, int start_point, int numPoints)
		{
            for(int i = 0; i < numPoints; i++)
            {
                int ptr = (i * 2) + 1;
                int lam = (i * 2) + 0;

                int xy_x =  i * 2;
                int xy_y =  (i * 2) + 1;

                var HALFPI = (Math.PI / 2.0);
                var FORTPI = (Math.PI / 4.0);
                var EPS10 = 1e-10;

                // Within 1e-10 of a pole y would be infinite, so both slots become NaN.
                if(Math.Abs(Math.Abs(lp[ptr]) - HALFPI) <= EPS10)
                {
                    lp[xy_x] = Double.NaN;
                    lp[xy_y] = Double.NaN;
                }
                else
                {
                    double lat = lp[ptr];           
                    lp[xy_x] = lp[lam];
                    // x is the longitude unchanged; latitude 0 gives y = ln tan(π/4) = 0.
                    lp[xy_y] = Math.Log(Math.Tan((FORTPI) + (0.5 * lat)));
                }
            }
		}
		public static void TransformInverse(double[] xy, int start_point, int numPoints)
        {
            for(int i = 0; i < numPoints; i++)
            {
                int xy_x =  (i * 2) + 1;
                int xy_y =  (i * 2) + 0;
                
                int lam =  (i * 2) + 0;
                int phi =  (i * 2) + 1;

                var HALFPI = (Math.PI / 2.0);
                
                // Latitude is recovered from y in the odd slot. The even slot is assigned to
                // itself, since x already equals the longitude. y = 0 gives π/2 − 2·atan(1) = 0.
                xy[xy_x] = HALFPI - (2.0 * Math.Atan(Math.Exp(-xy[phi])));
                xy[lam] = xy[xy_y];
            }
        }
		#endregion Public Methods
	}
}

/*
 * Angle conversion and approximate-equality helpers as extension methods on double and float.
 */
using System;

namespace LorroZo.Core.Utils
{
    public static class MathUtils
    {
        public static double to_degrees(this double angle)
        {
            return angle * 180.0 / Math.PI;
        }

        /// <summary>
        /// The multiplier equals Math.PI / 180, so 180.0 becomes Math.PI.
        /// </summary>
        public static double to_radians(this double angle)
        {
            return 0.017453292519943295 * angle;
        }

        /// <summary>
        /// Float overloads compute in double and cast the result back to float.
        /// </summary>
        public static float to_degrees(this float angle)
        {
            return (float)(angle * 180.0 / Math.PI);
        }

        public static float to_radians(this float angle)
        {
            return (float)(0.017453292519943295 * angle);
        }

        /// <summary>
        /// Strict comparison: a difference exactly equal to epsilon counts as unequal.
        /// </summary>
        public static bool within_epsilon(this double lhs, double rhs, double epsilon = 0.0000001)
        {
            return Math.Abs(lhs - rhs) < epsilon;
        }

        public static bool within_epsilon(this float lhs, float rhs, float epsilon = 0.0000001f)
        {
            return Math.Abs(lhs - rhs) < epsilon;
        }
    }
}

// Stands in for DotSpatial.Projections' Reproject (DotSpatial is not served by any package
// registry). The transformation itself is ProjNET's.
using System;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    public static class Reproject
    {
        /// <summary>
        /// Converts, in place, <paramref name="numPoints"/> interleaved x,y pairs of
        /// <paramref name="xy"/> (x = easting or longitude, y = northing or latitude, degrees for
        /// geographic systems) starting at pair <paramref name="startIndex"/>, from
        /// <paramref name="source"/> to <paramref name="dest"/>.
        /// <paramref name="z"/> may be null; it is left unchanged (all supported systems share
        /// the WGS 84 datum, so heights do not change).
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest,
                                           int startIndex, int numPoints)
        {
            if (xy == null) throw new ArgumentNullException(nameof(xy));
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (dest == null) throw new ArgumentNullException(nameof(dest));
            if (startIndex < 0 || numPoints < 0 || 2L * (startIndex + (long)numPoints) > xy.Length)
                throw new ArgumentOutOfRangeException(nameof(numPoints),
                    "xy must hold 2 * (startIndex + numPoints) values.");

            if (numPoints == 0 || source.EpsgCode == dest.EpsgCode)
                return;

            MathTransform transform = new CoordinateTransformationFactory()
                .CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem).MathTransform;

            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[2 * i], y = xy[2 * i + 1];
                transform.Transform(ref x, ref y);
                xy[2 * i] = x;
                xy[2 * i + 1] = y;
            }
        }
    }
}

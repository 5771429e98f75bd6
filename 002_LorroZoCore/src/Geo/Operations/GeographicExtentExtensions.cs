/*
 * Measures an extent's width along its northern edge and its height along its western edge, in
 * metres on the WGS 1984 ellipsoid, returning 0 for a null extent.
 */
using System;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Core.Geo.Operations
{
    public static class GeographicExtentExtensions
    {
        public static double WidthInMetres(this GeographicExtent extent)
        {
            // Math.Abs keeps the result non-negative whatever order the corners come in.
            return extent == null ?
                0 :
                Math.Abs(DistanceCalculations.distance_point_to_point_metres(
                        extent.MaxLatitude, extent.MinLongitude,
                        extent.MaxLatitude, extent.MaxLongitude));
        }

        public static double HeightInMetres(this GeographicExtent extent)
        {
            return extent == null ?
                0 :
                Math.Abs(DistanceCalculations.distance_point_to_point_metres(
                        extent.MaxLatitude, extent.MinLongitude,
                        extent.MinLatitude, extent.MinLongitude));
        }
    }
}

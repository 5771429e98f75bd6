/*
 * Measures a geographic extent's width and height in metres with a point-to-point distance helper,
 * returning 0 for a null extent.
 */
using System;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

public static class GeographicExtentExtensions
{
    public static double WidthMetres(this GeographicExtent extent)
    {
        if (extent == null)
            return 0d;

        // Width is measured along the northern edge (MaxLatitude) from minimum to maximum
        // longitude; Math.Abs keeps it non-negative.
        return Math.Abs(DistanceCalculations.distance_point_to_point_metres(extent.MaxLatitude, extent.MinLongitude, extent.MaxLatitude, extent.MaxLongitude));
    }

    public static double HeightMetres(this GeographicExtent extent)
    {
        if (extent == null)
            return 0d;

        // Height is measured down the western edge (MinLongitude) from maximum to minimum
        // latitude.
        return Math.Abs(DistanceCalculations.distance_point_to_point_metres(extent.MaxLatitude, extent.MinLongitude, extent.MinLatitude, extent.MinLongitude));
    }
}

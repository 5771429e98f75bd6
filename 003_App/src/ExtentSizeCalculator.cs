/*
 * Converts a geographic extent into a pixel size at a given pixels-per-metre scale, or returns
 * null for a null extent. The width comes from the ground distance along the northern edge, and
 * the height from the extent's Mercator aspect ratio.
 */
using System;
using System.Windows;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;

public sealed class ExtentSizeCalculator
{
    public static Size? ComputeExtentPixelSize(GeographicExtent extent, double pixelsPerMetre)
    {
        if (extent == null)
        {
            return null;
        }

        double[] corners = new double[]
        {
            MathUtils.to_radians(extent.MinLongitude),
            MathUtils.to_radians(extent.MaxLatitude),
            MathUtils.to_radians(extent.MaxLongitude),
            MathUtils.to_radians(extent.MinLatitude)
        };
        MercatorProjection.ProjectMercator(corners, 0, 2);

        // After projection the array holds two x/y pairs, north-west then south-east, so the
        // aspect ratio is projected width over projected height.
        double aspect = (corners[2] - corners[0]) / (corners[1] - corners[3]);
        double width = Math.Abs(DistanceCalculations.distance_point_to_point_metres(extent.MaxLatitude, extent.MinLongitude, extent.MaxLatitude, extent.MaxLongitude));
        // The height divides the already-rounded pixel width by the aspect ratio. For example,
        // 1000 m at 0.5 px/m gives 500 px wide, and an aspect of 2 gives 250 px high.
        return new Size(Math.Round(width * pixelsPerMetre), Math.Round(Math.Round(width * pixelsPerMetre) / aspect));
    }
}

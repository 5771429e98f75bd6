using System;
using LorroZo.Models;

/// <summary>
/// An operation that writes soundings into a depth grid, one sounding at a time.
/// </summary>
public abstract class DepthOperationBase
{
    protected DepthOperationBase(gridded_depth_data depthGrid)
    {
        DepthGrid = depthGrid;
    }

    public gridded_depth_data DepthGrid { get; }

    public abstract void AddDepthSample(double latitude, double longitude, double depth, int swath, float offset);

    /// <summary>
    /// The radius in metres of the patch of bottom a beam of swath degrees reaches at depth
    /// centimetres.
    /// </summary>
    protected static double CalculateCircleRangePixels(double depth, int swath)
    {
        return depth / 100.0 * Math.Tan(swath * Math.PI / 360.0);
    }

    protected static double GetDistance(int dx, int dy)
    {
        return Math.Sqrt(dx * dx + dy * dy);
    }
}

/*
 * Spreads one depth sounding over the grid cells it could cover. After adding the transducer
 * depth, it turns the beam footprint into a radius in cells. Every in-grid cell within that radius
 * gets a value that shrinks with distance from the centre, and the centre cell then gets the full
 * depth. Each write passes the larger of the stored value and the new one.
 */
using System;
using LorroZo.Models;

public sealed class DepthSpreader : DepthOperationBase
{
    public DepthSpreader(gridded_depth_data DataToWriteTo) : base(DataToWriteTo)
    { }

    public override void AddDepthSample(double Latitude, double Longitude, double Depth, int Ping_Beam_Swath, float transducerDepth)
    {
        if (!DepthGrid.Extent.Contains(Latitude, Longitude))
            return;

        Depth = Depth + transducerDepth;
        var start = DepthGrid.lat_lon_to_int_point(Latitude, Longitude);
        int xStart = start.X;
        int yStart = start.Y;

        // The radius is rounded with Math.Round's default round-to-even rule. For example 7.4
        // gives 7 and a 15 by 15 scan of cells, while 2.5 gives 2.
        int r = (int)Math.Round(CalculateCircleRangePixels(Depth, Ping_Beam_Swath) / DepthGrid.Resolution);
        double dist;
        double newPointSize;
        // The first grid index follows start.X and the second follows start.Y, which matches the
        // index order of the centre-cell write below.
        int yMin = xStart - r;
        int xMin = yStart - r;
        int yMax = xStart + r;
        for (int x = xMin; x <= yStart + r; x++)
        {
            for (int y = yMin; y <= yMax; y++)
            {
                if (!DepthGrid.within_bounds(y, x))
                    continue;
                dist = GetDistance(Math.Abs(yStart - x), Math.Abs(xStart - y));
                if (dist > r)
                    continue;
                newPointSize = Math.Sqrt(Depth * Depth - (dist * 100 * (dist * 100)));
                // An empty cell (Int32.MaxValue) takes the new value.
                DepthGrid.add_value(y, x, DepthGrid.depth_grid[y, x] != Int32.MaxValue ? Math.Max(DepthConverter.convert(DepthGrid.depth_grid[y, x]), newPointSize) : newPointSize);
            }
        }
        if (!DepthGrid.within_bounds(xStart, yStart))
            return;
        if (DepthGrid.depth_grid[xStart, yStart] != Int32.MaxValue)
            DepthGrid.add_value(xStart, yStart, Math.Max(DepthConverter.convert(DepthGrid.depth_grid[xStart, yStart]), Depth));
        else
            DepthGrid.add_value(xStart, yStart, Depth);
    }
}

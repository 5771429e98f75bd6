/*
 * Accumulates depth soundings into the cells of a gridded_depth_data and writes each cell's
 * running mean back into it. Each sample is corrected by heave, mapped to a cell, and dropped if
 * it falls outside the grid's extent or bounds. Two tiled grids the size of the depth grid keep,
 * per cell, the sum of converted depths and the sample count; both are created on the first call.
 */
using System;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;

public sealed class DepthGridAccumulator : DepthOperationBase
{
    private TiledGrid<uint> _count_at_grid_oint;
    private TiledGrid<float> _depth_cm_grid_double;
    public DepthGridAccumulator(gridded_depth_data depthGrid) : base(depthGrid)
    {
    }

    public override void AddDepthSample(double latitude, double longitude, double depth, int tvu_cm, float heave)
    {
        // Heave is added before conversion, so depth 10.0 with heave -0.3 is treated as 9.7.
        depth = depth + heave;

        if (_count_at_grid_oint == null)
        {
            _count_at_grid_oint = new TiledGrid<uint>(DepthGrid.Width, DepthGrid.Height, 0, 250);
        }

        if (_depth_cm_grid_double == null)
        {
            _depth_cm_grid_double = new TiledGrid<float>(DepthGrid.Width, DepthGrid.Height, 0, 250);
        }

        if (!DepthGrid.Extent.Contains(latitude, longitude))
            return;

        // The cell is the one gridded_depth_data.lat_lon_to_int_point gives.
        var cell = DepthGrid.lat_lon_to_int_point(latitude, longitude);
        var x = cell.X;
        var y = cell.Y;

        if (!DepthGrid.within_bounds(x, y))
            return;

        if (DepthGrid.depth_grid[x, y] == Int32.MaxValue)
        {
            // The converted depth joins the cell's sum and the count rises by one; e.g. converted
            // depths 100 and 104 give sum 204, count 2, and a truncated mean of 102 passed to
            // add_value.
            _depth_cm_grid_double[x,y] = _depth_cm_grid_double[x, y] + DepthConverter.convert(depth);
            _count_at_grid_oint[x,y] = _count_at_grid_oint[x, y] + 1;
            var meanDepth = (Int32)(_depth_cm_grid_double[x, y] / (float)_count_at_grid_oint[x, y]);
            DepthGrid.add_value(x, y, DepthConverter.convert(meanDepth));
        }
        else
        {
            _depth_cm_grid_double[x,y] = _depth_cm_grid_double[x, y] + DepthConverter.convert(depth);
            _count_at_grid_oint[x,y] = _count_at_grid_oint[x, y] + 1;
            var meanDepth = (Int32)(_depth_cm_grid_double[x, y] / (float)_count_at_grid_oint[x, y]);
            DepthGrid.add_value(x, y, DepthConverter.convert(meanDepth));
        }
    }

}

using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

/// <summary>
/// Puts a project's soundings into a depth grid of centimetres over its map range, corrects it
/// for tide and fills its gaps. The grid steps are those of gridded_depth_data.
/// </summary>
public static class DepthGridder
{
    /// <summary>
    /// True when some track has points inside the map range's bounds.
    /// </summary>
    public static bool TracksOverlapMapRange(List<GPSDepthTrack> tracks, GeographicExtent mapRange)
    {
        return tracks.Any(track => track.Extent != null && mapRange.Overlaps(track.Extent));
    }

    /// <summary>
    /// Each cell gets the mean of the soundings that fall in it: the adjusted depth (keel, offset
    /// and the track's water level) plus the project's water level offset. Resolution is in metres.
    /// </summary>
    public static gridded_depth_data GenerateFromTrackList(List<GPSDepthTrack> tracks, GeographicExtent mapRange, int maxInterpolation, int resolution, float waterLevelOffsetCm)
    {
        var grid = new gridded_depth_data(mapRange, resolution);
        var accumulator = new DepthGridAccumulator(grid);

        foreach (GPSDepthTrack track in tracks)
            foreach (DepthSample sample in track.Track_points)
                accumulator.AddDepthSample(sample.Latitude, sample.Longitude, sample.GetAdjustedDepth(), track.ConeAngle, waterLevelOffsetCm);

        grid.update_populated_range();
        return grid;
    }

    /// <summary>
    /// The hardness readings gridded like soundings, one mean value a cell at the project's grid
    /// resolution; null with no map range or no track inside it.
    /// </summary>
    public static gridded_depth_data GenerateFromHardnessPts(List<GPSDepthTrack> tracks, List<HardnessCell> pts, GeographicExtent mapRange, int maxInterpolation, eBottomType bottomType, int resolution)
    {
        if (mapRange == null || !TracksOverlapMapRange(tracks, mapRange)) return null;

        var grid = new gridded_depth_data(mapRange, resolution);
        var accumulator = new DepthGridAccumulator(grid);

        foreach (HardnessCell cell in pts)
            accumulator.AddDepthSample(cell.GetLatitude(), cell.GetLongitude(), cell.GetValue(), 0, 0);

        grid.update_populated_range();
        return grid;
    }

    /// <summary>
    /// Reduces the grid to the tide stations' datum: the mean of their tide offsets is taken off
    /// every populated cell; with adjustments on, the water level offset is added as well.
    /// </summary>
    public static void ApplyTideStation(gridded_depth_data grid, List<TideStation> stations, bool applyAdjustmentsAndOffsets, float waterLevelOffsetCm)
    {
        var tide_points = stations.SelectMany(s => s.GetTidePoints(s.StartDate, s.EndDate, applyAdjustmentsAndOffsets)).ToList();
        double shift = (applyAdjustmentsAndOffsets ? waterLevelOffsetCm : 0) - (tide_points.Count > 0 ? tide_points.Average(p => p.Depth_cm) : 0);

        if (shift == 0) return;

        for (int x = 0; x < grid.Width; x++)
            for (int y = 0; y < grid.Height; y++)
                if (is_populated(grid.depth_grid[x, y]))
                    grid.fast_add_value(x, y, grid.depth_grid[x, y] + shift);

        grid.update_populated_range();
    }

    /// <summary>
    /// Merges the soundings lying outside the grid into its edge: each goes to the edge cell
    /// nearest to it, and that cell gets their mean, taken like GenerateFromTrackList's (adjusted
    /// depth plus the water level offset). Cells holding data keep it unless overwrite is set;
    /// excluded cells stay as they are.
    /// </summary>
    public static void combine_around_gridded_area(gridded_depth_data grid, List<GPSDepthTrack> tracks, bool overwrite, float waterLevelOffsetCm)
    {
        var sums = new Dictionary<int, double>();
        var counts = new Dictionary<int, int>();

        foreach (GPSDepthTrack track in tracks)
            foreach (DepthSample sample in track.Track_points)
            {
                if (grid.Extent.Contains(sample.Latitude, sample.Longitude)) continue;

                var cell = grid.lat_lon_to_int_point(sample.Latitude, sample.Longitude);
                int key = Math.Max(0, Math.Min(grid.Height - 1, cell.Y)) * grid.Width + Math.Max(0, Math.Min(grid.Width - 1, cell.X));
                sums.TryGetValue(key, out double sum);
                counts.TryGetValue(key, out int count);
                sums[key] = sum + sample.GetAdjustedDepth() + waterLevelOffsetCm;
                counts[key] = count + 1;
            }

        foreach (var entry in sums)
        {
            int x = entry.Key % grid.Width, y = entry.Key / grid.Width;
            int value = grid.depth_grid[x, y];

            if (value == int.MaxValue || overwrite && is_populated(value))
                grid.fast_add_value(x, y, entry.Value / counts[entry.Key]);
        }

        grid.update_populated_range();
    }

    /// <summary>
    /// Fills each empty cell with the mean of the populated cells within maxInterpolation metres
    /// (a square window, summed through running totals); excluded cells stay as they are. Returns
    /// null for a grid with no data.
    /// </summary>
    public static gridded_depth_data ApplyMaximumInterpolation(gridded_depth_data grid, GeographicExtent mapRange, int maxInterpolation)
    {
        if (grid == null || grid.number_of_populated_points == 0) return null;

        int radius = maxInterpolation / grid.Resolution;
        int width = grid.Width, height = grid.Height;
        var sums = new long[width + 1, height + 1];
        var counts = new int[width + 1, height + 1];

        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                int value = grid.depth_grid[x, y];
                bool populated = is_populated(value);
                sums[x + 1, y + 1] = sums[x, y + 1] + sums[x + 1, y] - sums[x, y] + (populated ? value : 0);
                counts[x + 1, y + 1] = counts[x, y + 1] + counts[x + 1, y] - counts[x, y] + (populated ? 1 : 0);
            }

        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                if (grid.depth_grid[x, y] != int.MaxValue) continue;

                int x0 = Math.Max(0, x - radius), x1 = Math.Min(width, x + radius + 1);
                int y0 = Math.Max(0, y - radius), y1 = Math.Min(height, y + radius + 1);
                int count = counts[x1, y1] - counts[x0, y1] - counts[x1, y0] + counts[x0, y0];

                if (count > 0)
                    grid.fast_add_value(x, y, (int)((sums[x1, y1] - sums[x0, y1] - sums[x1, y0] + sums[x0, y0]) / count));
            }

        grid.update_populated_range();
        return grid;
    }

    /// <summary>
    /// The cell size in metres, a whole multiple of the grid's resolution, at which the grid's
    /// longer side holds at most maxCells cells.
    /// </summary>
    public static int GetResolutionForMaxCells(gridded_depth_data grid, int maxCells)
    {
        int cell_size = (int)Math.Ceiling(Math.Max(grid.WidthM, grid.HeightM) / (double)maxCells);
        return Math.Max(grid.Resolution, (cell_size + grid.Resolution - 1) / grid.Resolution * grid.Resolution);
    }

    internal static bool is_populated(int value)
    {
        return value != int.MaxValue && value != 2147483646 && value != 2147483645;
    }
}

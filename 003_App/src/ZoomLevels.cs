/*
 * Precomputes simplified copies of a coordinate shape, one per ScaleFactors entry, and picks one
 * for a given map scale. Index 0 is the input list itself, and each later level simplifies the
 * previous level with a larger tolerance. SelectLevel turns a scale into an index through
 * ScaleThresholds, adds a detail offset and caps the result at the last level.
 */
using System.Collections.Generic;
using System;

public sealed class ZoomLevels
{
    public static List<double> ScaleThresholds = new List<double>() { Double.MaxValue, 150000, 120000, 80000, 40000, 30000, 15000, 10000 };
    public static List<double> ScaleFactors = new List<double>() { 0, 0.7, 1, 1.5, 2, 4, 8, 10 };

    private List<List<CoordinateRecord>> levels;

    public ZoomLevels(List<CoordinateRecord> shape)
    {
        levels = BuildLevels(shape);
    }

    /// <summary>
    /// Each entry holds the shape simplified for a range of map scale (zoom).
    /// Increasing the index by 1 decreases the level of detail and the number of vertices.
    /// </summary>
    public List<List<CoordinateRecord>> GetLevels()
    {
        return levels;
    }

    private List<List<CoordinateRecord>> BuildLevels(List<CoordinateRecord> shape)
    {
        List<List<CoordinateRecord>> result = new List<List<CoordinateRecord>>();
        foreach (var zoom in ScaleFactors)
        {
            // Only the first factor is 0, so level 0 is the caller's list object itself, added
            // without copying.
            if (zoom == 0)
                result.Add(shape);
            else
                result.Add(Simplify(result[result.Count - 1], zoom));
        }

        return result;
    }

    public List<CoordinateRecord> SelectLevel(double scale, int detailOffset)
    {
        // The index is capped at the last level: scale index 6 plus offset 3 gives level 7.
        return GetLevels()[Math.Min(ScaleIndexFor(scale) + detailOffset, GetLevels().Count - 1)];
    }

    /// <summary>
    /// Scans from the smallest threshold upward and returns the highest index whose threshold is
    /// above scale. 20000 gives 5, 5000 gives 7, and 200000 gives 0.
    /// </summary>
    public static int ScaleIndexFor(double scale)
    {
        for (int i = ScaleThresholds.Count - 1; i >= 0; i--)
        {
            if (scale < ScaleThresholds[i])
                return i;
        }

        return 0;
    }

    private List<CoordinateRecord> Simplify(List<CoordinateRecord> points, double tolerance)
    {
        return PointSimplifier.Simplify(points, tolerance);
    }

}

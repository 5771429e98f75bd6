/*
 * Reduces a track of coordinate records or depth samples by the Douglas–Peucker method. Positions
 * are projected to local metres from the first point, SimplifyIndices chooses which indices
 * survive, and the original objects at those indices are returned in order. Tolerance is compared
 * against perpendicular distances in those local units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroZo.Core.Geo.Operations;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;

internal sealed class PointSimplifier
{
    public static List<CoordinateRecord> Simplify(List<CoordinateRecord> records, double tolerance)
    {
        if (records == null || records.Count == 0)
            return new List<CoordinateRecord>();

        var origin = new GeoPoint(records[0].GetLatitude(), records[0].GetLongitude());
        var points = new List<Point>();
        foreach (var record in records)
            points.Add(ToLocalPoint(origin, record.GetLatitude(), record.GetLongitude()));

        var kept = SimplifyIndices(points, tolerance);

        var result = new List<CoordinateRecord>();
        foreach (var index in kept)
            result.Add(records[index]);

        // Kept indices arrive in discovery order, so the records are reordered by their GetOrder
        // value rather than by list position.
        return new List<CoordinateRecord>(result.OrderBy(r => r.GetOrder()));
    }

    public static List<DepthSample> Simplify(List<DepthSample> samples, double tolerance)
    {
        if (samples == null || samples.Count == 0)
            return new List<DepthSample>();

        var origin = new GeoPoint(samples[0].Latitude, samples[0].Longitude);
        var points = new List<Point>();
        foreach (var sample in samples)
            points.Add(ToLocalPoint(origin, sample.Latitude, sample.Longitude));

        var kept = SimplifyIndices(points, tolerance);
        // Sorting the indices restores the samples' original list order.
        kept.Sort();

        var result = new List<DepthSample>();
        foreach (var index in kept)
            result.Add(samples[index]);

        return result;
    }

    private static List<int> SimplifyIndices(List<Point> points, double tolerance)
    {
        // Below ten points nothing is removed and every index is returned.
        if (points == null || points.Count < 10)
            return Enumerable.Range(0, points.Count).ToList();

        var first = 0;
        var last = points.Count - 1;
        var kept = new List<int> { first, last };

        // The first and last indices are always kept; the recursion appends interior indices
        // unsorted.
        SimplifySegment(points, first, last, tolerance, ref kept);

        return kept;
    }

    private static Point ToLocalPoint(GeoPoint origin, double latitude, double longitude)
    {
        return new Point
        {
            X = DistanceCalculations.distance_from_origin_x_metres(origin, longitude),
            Y = DistanceCalculations.distance_from_origin_y_metres(origin, latitude)
        };
    }

    /// <summary>
    /// Finds the point in the span with the largest distance to the chord from first to last. If
    /// that distance exceeds tolerance, the point is kept and both halves are processed again;
    /// otherwise every point strictly inside the span is dropped.
    /// </summary>
    private static void SimplifySegment(List<Point> points, int first, int last, double tolerance, ref List<int> kept)
    {
        var maxDistance = 0d;
        var farthest = 0;

        for (var i = first; i < last; i++)
        {
            var distance = PerpendicularDistance(points[first], points[last], points[i]);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                farthest = i;
            }
        }

        if (maxDistance > tolerance && farthest != 0)
        {
            kept.Add(farthest);
            SimplifySegment(points, first, farthest, tolerance, ref kept);
            SimplifySegment(points, farthest, last, tolerance, ref kept);
        }
    }

    /// <summary>
    /// Takes the triangle's height as twice its shoelace area divided by the base length; a
    /// zero-length base falls back to plain point distance. Example: base (0,0)-(4,0) and point
    /// (2,3) give area 6 and base 4, so 6 / 4 * 2 = 3.
    /// </summary>
    public static double PerpendicularDistance(Point lineStart, Point lineEnd, Point point)
    {
        if (lineStart == lineEnd)
            return Math.Sqrt((lineStart.X - point.X) * (lineStart.X - point.X) + (lineStart.Y - point.Y) * (lineStart.Y - point.Y));

        var area = Math.Abs(0.5 * (lineStart.X * lineEnd.Y + lineEnd.X * point.Y + point.X * lineStart.Y
                                   - lineEnd.X * lineStart.Y - point.X * lineEnd.Y - lineStart.X * point.Y));
        var baseLength = Math.Sqrt((lineStart.X - lineEnd.X) * (lineStart.X - lineEnd.X) + (lineStart.Y - lineEnd.Y) * (lineStart.Y - lineEnd.Y));

        return area / baseLength * 2d;
    }
}

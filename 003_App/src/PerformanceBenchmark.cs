/*
 * Times one PointClusterer.Construct call on a random point set. The fixed seed produces the same
 * points on every run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class PerformanceBenchmark
{
    private static void Run(string[] args)
    {
        var random = new Random(138);
        var points = new List<Point2D>();
        int size = 1000;
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                // Each cell of the 1000 by 1000 grid is kept with a probability of about 0.4,
                // which gives roughly 400,000 points.
                if (random.NextDouble() > 0.6)
                {
                    points.Add(new Point2D(x, y));
                }
            }
        }

        var clusterer = new PointClusterer();
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        clusterer.Construct(points, false);
        stopwatch.Stop();
    }
}

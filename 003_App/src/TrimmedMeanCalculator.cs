/*
 * Collects positive values only, then sorts them in place and averages a slice. With 10 values and
 * fractions 0.1 and 0.9, indices 1 to 8 go to an AveragingBuffer.
 */
using System;
using System.Collections.Generic;

public sealed class TrimmedMeanCalculator
{
    private readonly List<double> values = new List<double>();

    public void Add(double value)
    {
        if (value > 0)
            values.Add(value);
    }

    public double TrimmedMean(double lowerFraction, double upperFraction)
    {
        values.Sort();
        int start = (int)(lowerFraction * values.Count);
        int end = (int)(upperFraction * values.Count);

        var buffer = new AveragingBuffer();
        for (int i = start; i < Math.Min(values.Count, end); i++)
        {
            buffer.AddData(values[i]);
        }
        return buffer.GetV();
    }
}

/*
 * Smoothing kernel that replaces each value with the median of its neighbours within radius,
 * skipping NoData entries, and reports the median absolute deviation about that median for each
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MedianFilter : SmoothingKernel
{
    private const float NoData = -10000f;

    internal MedianFilter(int radius) : base(radius)
    {
    }

    internal override float[] Apply(float[] values, out float[] deviations)
    {
        var count = values.GetLength(0);
        var medians = new float[count];
        deviations = new float[count];

        for (var i = 0; i < count; i++)
        {
            var window = new List<float>();
            for (var j = Math.Max(0, i - radius); j <= Math.Min(count - 1, i + radius); j++)
            {
                if (values[j] != NoData)
                    window.Add(values[j]);
            }

            // Sorting puts the median at index Count/2, which is the upper middle value when the
            // count is even. Example with radius 1 over [1, 5, -10000, 3] at i = 1: the window [1,
            // 5] gives 5, and the deviations [0, 4] give 4.
            window.Sort();

            // An empty window, for example one holding only NoData entries, leaves both the median
            // and the deviation as NoData.
            var median = NoData;
            if (window.Count > 0)
                median = window[window.Count / 2];

            medians[i] = median;

            var absDeviations = window.Select(v => Math.Abs(v - median)).ToList();
            absDeviations.Sort();

            var deviation = NoData;
            if (absDeviations.Count > 0)
                deviation = absDeviations[absDeviations.Count / 2];

            deviations[i] = deviation;
        }

        return medians;
    }
}

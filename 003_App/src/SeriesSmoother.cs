using System;
using System.Collections.Generic;

/// <summary>
/// Smooths a time-keyed series with a centred moving average.
/// </summary>
internal sealed class SeriesSmoother
{
	/// <summary>
	/// Each value becomes the mean of the values within radius entries either side, the window
	/// clipped at the ends; keys stay as they are. For radius 1, values 0, 3, 0 give 1.5, 1, 1.5.
	/// </summary>
	public static List<TrackInterpolator.IndexedValue<double>> Trend(List<TrackInterpolator.IndexedValue<double>> series, int radius)
	{
		var result = new List<TrackInterpolator.IndexedValue<double>>(series.Count);
		for(var i = 0; i < series.Count; i++)
		{
			var sum = 0.0;
			var count = 0;
			for(var j = Math.Max(0, i - radius); j <= Math.Min(series.Count - 1, i + radius); j++)
			{
				sum += series[j].GetValue();
				count++;
			}
			result.Add(new TrackInterpolator.IndexedValue<double>(series[i].GetIndex(), sum / count));
		}
		return result;
	}
}

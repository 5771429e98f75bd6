/*
 * Estimates per-ping bottom echo strengths from a sonar record's raw samples and averages them
 * over time for three reported bottom types. ApplyBottomDepths takes one record at a time. It
 * calls ComputeBottomDepths, which measures a noise floor, a peak value and the first and second
 * echo averages. It then pushes the valid results into per-type averagers. WriteBottomDepths
 * drains those averagers into a depth sample, so the expected order is several Apply calls
 * followed by one Write.
 */
using System;
using System.Collections.Generic;

using LorroZo.Models;

public sealed class BottomTypeClassifier {
	/// <summary>
	/// One averager per enum value; index 0 holds the peak, 1 the first echo and 2 the second echo,
	/// and any further entries are unused.
	/// </summary>
	private readonly TwoBufferAverager[] _averagers;

	public BottomTypeClassifier() {
		_averagers = new TwoBufferAverager[Enum.GetValues(typeof(eBottomType)).Length];

		for (int i = 0; i < _averagers.Length; i++) {
			_averagers[i] = new TwoBufferAverager();
		}
	}

	private static double AdjustSample(double value) {
		return value;
	}

	public static List<eBottomType> GetReportedBottomTypes() {
		return new List<eBottomType> { eBottomType.E1, eBottomType.E2, eBottomType.PeakSV };
	}

	public void ComputeBottomDepths(SonarRecord record, out double peak, out double firstEcho, out double secondEcho) {
		int bottomIndex = record.FindIndexAt(record.GetDepth());
		int firstEchoStart = record.FindIndexAt(record.GetDepth() * 1.064);
		int firstEchoEnd = record.FindIndexAt(record.GetDepth() * 1.154 + 0.5);
		int secondEchoStart = 2 * bottomIndex;
		int secondEchoEnd = record.FindIndexAt(record.GetDepth() + (record.GetDepth() * 1.154 + 0.5));

		int noiseStart = Math.Max(0, Math.Min(record.GetRawData().Length, record.FindIndexAt(record.GetDepth() / 2d)));
		int noiseEnd = Math.Max(0, Math.Min(record.GetRawData().Length, record.FindIndexAt(0.9 * record.GetDepth())));

		var noiseBuckets = new AveragingBuffer[10];

		for (int i = 0; i < 10; i++) {
			noiseBuckets[i] = new AveragingBuffer();
		}

		// Adding one keeps the bucket size above zero for short windows, so the bucket index never
		// divides by zero; for example, 25 samples give a size of 3 and fill buckets 0 to 8.
		int bucketSize = 1 + (noiseEnd - noiseStart) / 10;

		for (int i = noiseStart; i < noiseEnd; i++) {
			int bucket = (i - noiseStart) / bucketSize;
			noiseBuckets[bucket].AddData(AdjustSample(record.GetRawData()[i]));
		}

		var statistics = new RunningTotal();
		var bucketAverages = new List<double>();

		for (int i = 0; i < 10; i++) {
			statistics.Add(noiseBuckets[i].GetV());
			bucketAverages.Add(noiseBuckets[i].GetV());
		}

		bucketAverages.Sort();

		// The second-lowest bucket average is the noise floor, so a single unusually quiet bucket
		// does not set it.
		double noiseFloor = bucketAverages[1];

		if (firstEchoEnd < record.GetRawData().Length) {
			var firstEchoBuffer = new AveragingBuffer();

			for (int i = Math.Max(0, firstEchoStart); i <= firstEchoEnd; i++) {
				if (i >= 0 && i < record.GetRawData().Length) {
					double value = AdjustSample(record.GetRawData()[i]);
					firstEchoBuffer.AddData(Math.Max(0d, value - noiseFloor));
				}
			}

			firstEcho = firstEchoBuffer.GetV();
		}
		else {
			// A value of -1 marks an echo window that runs past the raw data; ApplyBottomDepths
			// skips negative results.
			firstEcho = -1d;
		}

		var peakCalculator = new TrimmedMeanCalculator();

		// The trimmed mean only uses samples from the bottom index up to the first echo end that
		// are at or above the noise floor.
		for (int i = Math.Max(0, bottomIndex); i < Math.Min(firstEchoEnd, record.GetRawData().Length - 1); i++) {
			double value = AdjustSample(record.GetRawData()[i]);

			if (value >= noiseFloor) {
				peakCalculator.Add(value);
			}
		}

		peak = peakCalculator.TrimmedMean(0.7, 0.9);

		if (secondEchoEnd < record.GetRawData().Length) {
			var secondEchoBuffer = new AveragingBuffer();

			for (int i = Math.Max(0, secondEchoStart); i <= secondEchoEnd; i++) {
				double value = AdjustSample(record.GetRawData()[i]);
				secondEchoBuffer.AddData(Math.Max(0d, value - noiseFloor));
			}

			secondEcho = secondEchoBuffer.GetV();

			return;
		}

		secondEcho = -1d;
	}

	public void ApplyBottomDepths(SonarRecord record) {
		double peak, firstEcho, secondEcho;

		ComputeBottomDepths(record, out peak, out firstEcho, out secondEcho);

		if (firstEcho >= 0d) {
			_averagers[1].AddSample(firstEcho);
		}
		if (secondEcho >= 0d) {
			_averagers[2].AddSample(secondEcho);
		}
		_averagers[0].AddSample(peak);
	}

	public void WriteBottomDepths(DepthSample sample) {
		sample.SetStoredHardness(eBottomType.E1, (float)_averagers[1].TakeAverageAndSwap());
		sample.SetStoredHardness(eBottomType.E2, (float)_averagers[2].TakeAverageAndSwap());
		sample.SetStoredHardness(eBottomType.PeakSV, (float)_averagers[0].TakeAverageAndSwap());
	}
}

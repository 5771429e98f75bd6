/*
 * Maps 0–255 input levels onto a curve of colour-step values that can be rescaled. The histogram
 * constructor places each curve point at the mean level of a successive equal-count slice of the
 * histogram. The expansion map gives each input level a fractional step position between points.
 * Apply interpolates the rescaled curve at that position. Apply returns 1 until Rescale has run.
 */
#region Using Directives

using System;

#endregion

public sealed class ToneCurve
{
	private readonly int _numberOfColours;

	private float[] mBaseMap;

	private float[] mFinalMap;

	private float[] mExpansionMap;

	internal ToneCurve(int n, float[] baseMap)
	{
		_numberOfColours = n;
		setBaseMap(baseMap);
		setExpansionMap();
	}

	/// <summary>
	/// An empty histogram row returns early, leaving the curve null, so Rescale does nothing and
	/// Apply keeps returning 1.
	/// </summary>
	public ToneCurve(int numberOfColourSteps, int[,] histogramData, int histogramKey)
	{
		_numberOfColours = numberOfColourSteps;
		int totalCount = 0;
		for (int i = 0; i < 256; i++)
		{
			totalCount += histogramData[histogramKey, i];
		}
		if (totalCount <= 0)
		{
			return;
		}
		// For example, with 2 steps, 4 counts at level 10 and 4 at level 200, the total is 8 and
		// each step takes 5. Step 0 takes 4 at 10 and 1 at 200, giving 240 / 5 = 48. Step 1 takes
		// 3 at 200, giving 200.
		int countPerStep = 1 + totalCount / numberOfColourSteps;
		setBaseMap(new float[numberOfColourSteps]);
		for (int j = 0; j < numberOfColourSteps; j++)
		{
			int weightedSum = 0;
			int stepCount = 0;
			int bin = 0;
			for (; bin < 256; bin++)
			{
				int taken = Math.Min(histogramData[histogramKey, bin], countPerStep - stepCount);
				stepCount += taken;
				weightedSum += bin * taken;
				// Counts are subtracted from the caller's array, so the histogram row is drained
				// by this constructor.
				histogramData[histogramKey, bin] -= taken;
				if (stepCount >= countPerStep)
				{
					break;
				}
			}
			// A step that finds no counts left keeps the point at 0.
			if (stepCount > 0)
			{
				GetCurvePoints()[j] = Math.Max(0.1f, (float)weightedSum / (float)stepCount);
			}
		}
		setExpansionMap();
	}

	public float[] GetScaledCurve()
	{
		return mFinalMap;
	}

	private void setFinalMap(float[] finalMap)
	{
		mFinalMap = finalMap;
	}

	public float[] GetCurvePoints()
	{
		return mBaseMap;
	}

	private void setBaseMap(float[] baseMap)
	{
		mBaseMap = baseMap;
	}

	private void setExpansionMap()
	{
		mExpansionMap = new float[256];
		for (int i = 0; i < 256; i++)
		{
			int j;
			for (j = 0; j < _numberOfColours && i >= GetCurvePoints()[j]; j++)
			{
			}
			if (j >= _numberOfColours)
			{
				mExpansionMap[i] = _numberOfColours - 1;
				continue;
			}
			if (j == 0)
			{
				continue;
			}
			// With points 48 and 200, level 124 gives (124 - 48) / 152 = 0.5. Levels below 48 stay
			// at 0, and levels of 200 or more map to the last step.
			float fraction = ((float)i - GetCurvePoints()[j - 1]) / (GetCurvePoints()[j] - GetCurvePoints()[j - 1]);
			mExpansionMap[i] = Math.Max(0f, Math.Min((float)(_numberOfColours - 1), (float)j - 1f + fraction));
		}
	}

	/// <summary>
	/// sliderMap must hold at least as many entries as there are colour steps.
	/// </summary>
	public void Rescale(float[] sliderMap)
	{
		if (sliderMap != null && GetCurvePoints() != null)
		{
			setFinalMap(new float[_numberOfColours]);
			for (int i = 0; i < _numberOfColours; i++)
			{
				GetScaledCurve()[i] = GetCurvePoints()[i] / sliderMap[i];
			}
		}
	}

	public float Apply(byte index)
	{
		if (GetScaledCurve() == null)
		{
			return 1f;
		}
		// Position 0.5 over scaled values 24 and 100 gives 62.
		float position = mExpansionMap[index];
		float fraction = position - (int)position;
		int lower = (int)position;
		int upper = Math.Min(_numberOfColours - 1, lower + 1);
		float lowerValue = GetScaledCurve()[lower];
		float upperValue = GetScaledCurve()[upper];
		return lowerValue * (1f - fraction) + upperValue * fraction;
	}
}

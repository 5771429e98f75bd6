/*
 * Treats two doubles as equal when they differ by less than ten to the power of minus numberOfDP.
 * For example, 2 gives a threshold of 0.01.
 */
#region Using Directives

using System;

#endregion

public sealed class FloatComparer
{
	public static bool AreApproximatelyEqual(double firstValue, double secondValue, int numberOfDP)
	{
		if (Math.Abs(firstValue - secondValue) >= Math.Pow(10.0, numberOfDP * -1))
		{
			return false;
		}
		return true;
	}
}

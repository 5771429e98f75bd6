/*
 * Abstract base for range statistics. It holds a start, end, interval, minimum, maximum and
 * average, a list of range items and a change callback. The value setters are protected, so only
 * subclasses fill them through their ApplyRange, Recalculate and Refresh implementations; callers
 * read the values and the label and units text.
 */
using System.Collections.Generic;

public abstract class RangeStatistics
{
	public delegate void ChangeCallback();

	private ChangeCallback callback;

	private double startValue;

	private double endValue;

	private double interval;

	private double maxValue;

	private double minValue;

	private double average;

	private List<IRangeValue> items;

	public ChangeCallback GetCallback()
	{
		return callback;
	}

	public void SetCallback(ChangeCallback value)
	{
		callback = value;
	}

	public double GetStartValue()
	{
		return startValue;
	}

	protected void SetStartValue(double value)
	{
		startValue = value;
	}

	public double GetEndValue()
	{
		return endValue;
	}

	protected void SetEndValue(double value)
	{
		endValue = value;
	}

	public double GetInterval()
	{
		return interval;
	}

	protected void SetInterval(double value)
	{
		interval = value;
	}

	public double max_value
	{
		get
		{
			return maxValue;
		}
		protected set
		{
			maxValue = value;
		}
	}

	public double min_value
	{
		get
		{
			return minValue;
		}
		protected set
		{
			minValue = value;
		}
	}

	public double GetAverage()
	{
		return average;
	}

	protected void SetAverage(double value)
	{
		average = value;
	}

	public List<IRangeValue> GetItems()
	{
		// The list is created on first access, so this never returns null and repeated calls share
		// one list.
		return items ?? (items = new List<IRangeValue>());
	}

	/// <summary>
	/// Averages the item values. For example, values 2, 4 and 9 sum to 15, and 15 / 3 gives 5. With
	/// no items the division is skipped and the average keeps its previous value, which is 0 on a
	/// new instance.
	/// </summary>
	protected void ComputeAverage()
	{
		double sum = 0.0;
		foreach (IRangeValue item in GetItems())
		{
			sum += item.GetValue();
		}
		if (GetItems().Count > 0)
		{
			SetAverage(sum / (double)GetItems().Count);
		}
	}

	protected abstract void ApplyRange(double start, double end, int count);

	protected abstract void Recalculate();

	public abstract void Refresh();

	public abstract string GetLabel();

	public abstract string GetUnits();
}

using System;

namespace LorroZo
{
	/// <summary>
	/// The average hardness of a layer's readings in each band of depth, from the shallowest to the
	/// deepest reading. The range is kept as in HardnessHistogram: the end value is the lowest edge,
	/// the start value the band width and the interval the top edge.
	/// </summary>
	public sealed class HardnessDepthHistogram : RangeStatistics
	{
		readonly int bandCount;
		readonly HardnessLayer layer;

		public HardnessDepthHistogram(HardnessLayer hardnessLayer, int bands)
		{
			layer = hardnessLayer;
			bandCount = bands;
			Refresh();
		}

		public override string GetLabel()
		{
			return DepthUnitConverter.FormatDepthValue(GetEndValue()).ToString("0.#");
		}

		public override string GetUnits()
		{
			return DepthUnitConverter.GetDepthSuffix();
		}

		public override void Refresh()
		{
			double shallowest = double.MaxValue;
			double deepest = double.MinValue;

			foreach (HardnessCell item in layer)
			{
				if (item.HasValue())
				{
					shallowest = Math.Min(shallowest, item.GetDepth());
					deepest = Math.Max(deepest, item.GetDepth());
				}
			}

			GetItems().Clear();

			// A layer without readings keeps no bands.
			if (shallowest <= deepest)
			{
				ApplyRange(shallowest, deepest, bandCount);
				Recalculate();
			}

			ComputeAverage();
		}

		protected override void ApplyRange(double minimum, double maximum, int count)
		{
			SetEndValue(minimum);
			SetInterval(maximum);
			SetStartValue((maximum - minimum) / count);

			for (int i = 0; i < count; i++)
			{
				var band = new RunningAverage();
				band.SetMinimum(minimum + i * GetStartValue());
				band.SetMaximum(minimum + (i + 1) * GetStartValue());
				GetItems().Add(band);
			}
		}

		protected override void Recalculate()
		{
			foreach (HardnessCell item in layer)
			{
				if (!item.HasValue())
				{
					continue;
				}

				// The deepest reading falls on the top edge and goes into the last band; with all
				// readings at one depth the width is 0 and every reading goes into the first.
				int bandIndex = GetStartValue() > 0 ? (int)((item.GetDepth() - GetEndValue()) / GetStartValue()) : 0;
				GetItems()[Math.Min(bandIndex, GetItems().Count - 1)].AddValue(item.GetValue());
			}

			max_value = double.MinValue;
			foreach (IRangeValue band in GetItems())
			{
				max_value = Math.Max(max_value, band.GetValue());
			}

			if (GetCallback() != null)
			{
				GetCallback()();
			}
		}
	}
}

/*
 * Sorts the hardness values of a layer into equal-width bands, keeps their mean, and can search
 * the bands for a plateau. Refresh must run in order: record the range, clear the bands, build new
 * ones in ApplyRange, fill them in Recalculate, then ComputeAverage.
 */
using System;
using System.Linq;

namespace LorroZo
{
	public sealed class HardnessHistogram : RangeStatistics
	{
		readonly int bandCount;
		readonly HardnessLayer layer;
		double average;
		
		public HardnessHistogram(HardnessLayer hardnessLayer, int bands)
		{
			layer = hardnessLayer;
			bandCount = bands;
			Refresh();
		}

		public override string GetLabel()
		{
			return string.Format(StringTable.Lookup(303889421), GetEndValue());
		}

		public override string GetUnits()
		{
			return string.Format(StringTable.Lookup(303889421), GetInterval());
		}

		public override void Refresh()
		{
			SetEndValue(layer.min_hardness);
			SetInterval(layer.max_hardness);

			GetItems().Clear();

			ApplyRange(layer.min_hardness, layer.max_hardness, bandCount);

			Recalculate();

			ComputeAverage();
		}

		public bool FindPlateauBounds(out double lower, out double upper)
		{
			lower = -1;
			upper = -1;

			// A plateau edge is seven bands in a row at or above 15% of the average, searched once
			// from each end.
			double threshold = 0.15 * GetAverage();

			int run = 0;

			for (int i = 0; i < GetItems().Count; i++)
			{
				if (GetItems()[i].GetValue() >= threshold)
				{
					run++;
				}
				else
				{
					run = 0;
				}

				if (run >= 7)
				{
					// The run ends at band i, so i - 6 is its first band; a bound left at -1 makes
					// the method return false.
					lower = GetItems()[i - 6].GetMinimum();
					break;
				}
			}

			run = 0;

			for (int j = GetItems().Count - 1; j >= 0; j--)
			{
				if (GetItems()[j].GetValue() >= threshold)
				{
					run++;
				}
				else
				{
					run = 0;
				}

				if (run >= 7)
				{
					upper = GetItems()[j + 6].GetMaximum();
					break;
				}
			}

			if (lower != -1 && upper != -1)
			{
				return true;
			}

			return false;
		}

		protected override void ApplyRange(double minimum, double maximum, int count)
		{
			// Width is range / (count - 1), so the bands reach one width past maximum: 0 to 90
			// with 10 bands gives width 10 and a last band ending at 100.
			SetStartValue((maximum - minimum) / (count - 1));

			// bands
			for (int i = 0; i < count; i++)
			{
				var band = new RangeCounter();
				band.SetMinimum(minimum + i * GetStartValue());
				band.SetMaximum(minimum + (i + 1) * GetStartValue());
				GetItems().Add(band);
			}

			// save max hardness - use last band
			SetInterval(GetItems()[GetItems().Count - 1].GetMaximum());
		}

		public double GetAverage2()
		{
			return average;
		}

		void SetAverage2(double value)
		{
			average = value;
		}

		protected override void Recalculate()
		{
			if (GetStartValue() == 0)
			{
				return;
			}

			max_value = double.MinValue;

			int bandIndex;
			double count;
			double total = 0;
			count = 0;

			foreach (HardnessCell item in layer)
			{
				total += item.GetValue();
				count++;

				// Values that fall outside the bands still count toward the mean.
				bandIndex = (int)((item.GetValue() - GetEndValue()) / GetStartValue());
				if (bandIndex >= 0 && bandIndex < GetItems().Count)
				{
					GetItems()[bandIndex].AddValue(0);

					// The first and last bands are left out of max_value.
					if (bandIndex != 0 && bandIndex != GetItems().Count - 1)
					{
						max_value = Math.Max(max_value, GetItems()[bandIndex].GetValue());
					}
				}
			}

			SetAverage2(0);
			if (count > 0)
			{
				SetAverage2(total / count);
			}

			if (GetCallback() != null)
			{
				GetCallback()();
			}
		}
	}
}

/*
 * Describes a run of sonar pings on one channel and maps an index into its start-to-end range.
 * Segments sort by start index. Duplicate copies every field and gives the copy its own breakpoint
 * list.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;

public sealed class SonarSegment : System.IComparable, ICloneable
{
	private long id;

	private eSonarChannel channel;

	private int startIndex;

	private int endIndex;

	private int pingCount;

	private double minDepth;

	private double maxDepth;

	private int shift;

	private List<Tuple<int, int>> breakpoints;

	private readonly string label;

	public SonarSegment(string label, eSonarChannel channel, int startIndex, int endIndex, int pingCount, double minDepth, double maxDepth, int shift = 0)
	{
		Channel = channel;
		SetStartIndex(startIndex);
		SetEndIndex(endIndex);
		SetPingCount(pingCount);
		SetMinDepth(minDepth);
		SetMaxDepth(maxDepth);
		SetShift(shift);
		this.label = label;
	}

	/// <summary>
	/// Sets only the start index, which is enough for CompareTo. All other fields keep their
	/// defaults.
	/// </summary>
	public SonarSegment(int startIndex)
	{
		SetStartIndex(startIndex);
	}

	public long Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	/// <summary>
	/// Breakpoints are taken as (index, value) pairs in ascending index order, and the method
	/// interpolates linearly between the pair around index; an exact index returns its own value.
	/// Before the first breakpoint the range starts at (0, start index). Past the last breakpoint
	/// it falls back to start-to-end over shift. Example: with (10,100) and (20,300), index 15
	/// gives fraction 0.5 of 200 added to 100, which is 200.
	/// </summary>
	public int Interpolate(int index)
	{
		List<Tuple<int, int>> list = GetBreakpoints();
		if (list != null)
		{
			int startValue = GetStartIndex();
			int endValue = GetEndIndex();
			int span = GetShift();
			int startPosition = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Item1 == index)
				{
					return list[i].Item2;
				}
				if (list[i].Item1 > index)
				{
					endValue = list[i].Item2;
					span = list[i].Item1;
					// For the first breakpoint, the left end stays at position 0 with the
					// segment's start index.
					if (i <= 0)
					{
						break;
					}
					startValue = list[i - 1].Item2;
					span = list[i].Item1 - list[i - 1].Item1;
					startPosition = list[i - 1].Item1;
					break;
				}
			}
			float fraction = (float)(index - startPosition) / (float)span;
			float range = endValue - startValue;
			return (int)(fraction * range + (float)startValue);
		}
		// The fraction is multiplied before the cast, so this scales linearly across the index
		// range. A shift of 0 divides by zero.
		return (int)((float)index / (float)GetShift() * (float)(GetEndIndex() - GetStartIndex())) + GetStartIndex();
	}

	public eSonarChannel Channel
	{
		get
		{
			return channel;
		}
		private set
		{
			channel = value;
		}
	}

	public int GetStartIndex()
	{
		return startIndex;
	}

	private void SetStartIndex(int value)
	{
		startIndex = value;
	}

	public int GetEndIndex()
	{
		return endIndex;
	}

	public void SetEndIndex(int value)
	{
		endIndex = value;
	}

	public int GetPingCount()
	{
		return pingCount;
	}

	public void SetPingCount(int value)
	{
		pingCount = value;
	}

	public double GetMinDepth()
	{
		return minDepth;
	}

	public void SetMinDepth(double value)
	{
		minDepth = value;
	}

	public double GetMaxDepth()
	{
		return maxDepth;
	}

	public void SetMaxDepth(double value)
	{
		maxDepth = value;
	}

	public int GetShift()
	{
		return shift;
	}

	public void SetShift(int value)
	{
		shift = value;
	}

	public List<Tuple<int, int>> GetBreakpoints()
	{
		return breakpoints;
	}

	public void SetBreakpoints(List<Tuple<int, int>> value)
	{
		breakpoints = value;
	}

	public string GetLabel()
	{
		return label;
	}

	object ICloneable.Clone()
	{
		return Duplicate();
	}

	/// <summary>
	/// Throws when obj is not a SonarSegment, because the as-cast yields null.
	/// </summary>
	public int CompareTo(object obj)
	{
		return GetStartIndex().CompareTo((obj as SonarSegment).GetStartIndex());
	}

	public override string ToString()
	{
		return string.Format(StringTable.Lookup(303947872), GetStartIndex(), GetEndIndex(), GetPingCount(), GetMinDepth(), GetMaxDepth(), GetShift(), GetLabel(), Channel);
	}

	public SonarSegment Duplicate()
	{
		SonarSegment segment = new SonarSegment(GetLabel(), Channel, GetStartIndex(), GetEndIndex(), GetPingCount(), GetMinDepth(), GetMaxDepth(), GetShift())
		{
			Id = Id
		};
		// A new list keeps later additions or removals on either segment's breakpoints from
		// reaching the other.
		segment.SetBreakpoints(GetBreakpoints() != null ? new List<Tuple<int, int>>(GetBreakpoints()) : null);
		return segment;
	}
}

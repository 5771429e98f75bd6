/// <summary>
/// Accumulates a count and a sum of depths, starting from one value.
/// </summary>
internal struct RunningTotal
{
	internal uint count;

	internal double total;

	internal RunningTotal(double depth)
	{
		this.count = 1u;
		this.total = depth;
	}

	internal void Add(double depth)
	{
		count++;
		total += depth;
	}
}

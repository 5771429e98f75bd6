/// <summary>
/// Carries a lower and an upper bound; nothing enforces their order.
/// </summary>
public sealed class DragArgs
{
	private double lower;

	private double upper;

	public double GetLower()
	{
		return lower;
	}

	public void SetLower(double value)
	{
		lower = value;
	}

	public double GetUpper()
	{
		return upper;
	}

	public void SetUpper(double value)
	{
		upper = value;
	}
}

public sealed class LabelValue
{
	private string label;
	private double value;

	public LabelValue()
	{
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public double GetValue()
	{
		return value;
	}

	public void SetValue(double value)
	{
		this.value = value;
	}
}

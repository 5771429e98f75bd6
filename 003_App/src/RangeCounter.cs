/// <summary>
/// AddValue ignores its argument and only counts calls, so GetValue returns the number of values
/// seen. The minimum and maximum are only stored and never checked.
/// </summary>
public sealed class RangeCounter : IRangeValue
{
    private double _minimum;
    private double _maximum;
    private int _count;

    public double GetMinimum()
    {
        return _minimum;
    }

    public void SetMinimum(double value)
    {
        _minimum = value;
    }

    public double GetMaximum()
    {
        return _maximum;
    }

    public void SetMaximum(double value)
    {
        _maximum = value;
    }

    public void AddValue(double value)
    {
        _count++;
    }

    public double GetValue()
    {
        return _count;
    }
}

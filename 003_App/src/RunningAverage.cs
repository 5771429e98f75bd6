/// <summary>
///     Range value that reports the average of all values given to it.
/// </summary>
public sealed class RunningAverage : IRangeValue
{
    private double _minimum;
    private double _maximum;
    private double _sum;
    private int _count;

    /// <summary>
    /// Minimum and maximum are only stored for callers; they do not bound or affect the average.
    /// </summary>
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

    /// <summary>
    ///     Add a value to the average.
    /// </summary>
    /// <param name="value"></param>
    public void AddValue(double value)
    {
        // Values are summed, not stored, so no value can be removed once added.
        _sum += value;
        _count++;
    }

    /// <summary>
    ///     The average of the values added, or 0 when there are none.
    /// </summary>
    /// <returns></returns>
    public double GetValue()
    {
        if (_count > 0)
        {
            return _sum / _count;
        }
        return 0;
    }
}

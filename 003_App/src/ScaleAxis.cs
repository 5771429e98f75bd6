/// <summary>
/// Converts between sample indices and distances along a sonar scale axis. UpdateScale derives a
/// scale from the stored raw value and the inherited width, and FindIndexAt and GetDistanceAt
/// convert using that scale. Bearing is fixed at 0.
/// </summary>
public sealed class ScaleAxis : SonarRecord
{
    private double _scale;
    private double _distance;
    private double _rawValue;

    public ScaleAxis()
    {
    }

    public void UpdateScale(bool a)
    {
        // Must follow SetRawValue, because the scale and distance are cached here.
        _scale = GetRawValue() / 76923d;
        _distance = GetWidth() * _scale;
    }

    public double GetRawValue()
    {
        return _rawValue;
    }

    public void SetRawValue(double a)
    {
        _rawValue = a;
    }

    public override double GetBearing()
    {
        return 0d;
    }

    public override void SetBearing(double a)
    {
    }

    public override double GetDistance()
    {
        return _distance;
    }

    public override void SetDistance(double a)
    {
    }

    public override int FindIndexAt(double a)
    {
        // Truncates toward zero; for example, with a scale of 0.5 a distance of 3.7 gives index 7.
        return (int)(a / _scale);
    }

    public override double GetDistanceAt(int a)
    {
        return a * _scale;
    }
}

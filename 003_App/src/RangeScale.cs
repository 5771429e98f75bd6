/// <summary>
/// A sonar record whose samples spread evenly from its start distance (its bearing) to its end
/// distance. Moved out of RecordFile.cs word for word.
/// </summary>
public sealed class RangeScale : SonarRecord
{
    private readonly double _negativeStart;

    private double _factor, _offset, _origin;

    private readonly double _multiplier = 1;

    public RangeScale(LorroZo.Core.eSonarType type)
    {
        SetSonarType(type);


        if (GetSonarType() == LorroZo.Core.eSonarType.BlueView2)
            _negativeStart = 0.6;
    }

    public void UpdateScale(bool reverse)
    {
        // A zero width leaves the factor at 1, so positions map one-to-one to indices.
        if (GetWidth() == 0)
        {
            _factor = 1;
            return;
        }

        // Spreads the span from bearing to distance over the raw samples, e.g. 0 to 50 over 500
        // samples gives 0.1 per index; an empty raw data array makes this infinite or NaN.
        _factor = (GetDistance() - GetBearing()) / (GetRawData().Length * _multiplier);
    }

    public override double GetBearing() { return _offset; }
    public override void SetBearing(double value) { _offset = value; }
    public override double GetDistance() { return _origin; }
    public override void SetDistance(double value) { _origin = value; }

    public override int FindIndexAt(double value)
    {
        // Adds 0.6 for BlueView2 before truncating, so values round up from 0.4 of a step; other
        // types truncate toward zero.
        return (int)(value / _factor + _negativeStart);
    }

    public override double GetDistanceAt(int i)
    {
        return i * _factor;
    }
}

/*
 * Event arguments carrying two doubles through get/set method pairs; both read 0 until set, and
 * neither setter touches the other value.
 */
using System;

public sealed class DoubleValuesEventArgs : EventArgs
{
    private double _firstValue;
    private double _secondValue;

    public double GetFirstValue()
    {
        return _firstValue;
    }

    public void SetFirstValue(double value)
    {
        _firstValue = value;
    }

    public double GetSecondValue()
    {
        return _secondValue;
    }

    public void SetSecondValue(double value)
    {
        _secondValue = value;
    }
}

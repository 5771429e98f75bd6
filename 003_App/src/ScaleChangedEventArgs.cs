/*
 * Event data holding one scale factor, read and set through a get and set method pair.
 */
using System;

public sealed class ScaleChangedEventArgs:EventArgs
{
    private double _ScaleFactor;
    public ScaleChangedEventArgs()
    {
    }

    public double GetScaleFactor()
    {
        return _ScaleFactor;
    }

    public void SetScaleFactor(double value)
    {
        _ScaleFactor = value;
    }
}

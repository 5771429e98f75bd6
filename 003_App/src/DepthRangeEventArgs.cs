using System;

public sealed class DepthRangeEventArgs : EventArgs
{
    public double StartValue;

    public double EndValue;
}

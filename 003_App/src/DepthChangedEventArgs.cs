/*
 * Event data holding one depth value, read and written through a get and set method pair.
 */
using System;

public sealed class DepthChangedEventArgs : EventArgs
{
    private double _Depth;
    public DepthChangedEventArgs()
    {
    }

    public double GetDepth()
    {
        return _Depth;
    }

    public void SetDepth(double value)
    {
        _Depth = value;
    }
}

using System;
using System.Windows;

#region EventArgs

/// <summary>
/// Mutable public fields carry viewport state; a handler that consumes the event can set handled so
/// later handlers can skip it.
/// </summary>
public sealed class ViewportEventArgs : EventArgs
{
    public Point position;

    public double scale;

    public double rotation;

    public bool handled;

    public SelectableItem tool;
}

#endregion

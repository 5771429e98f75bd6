/*
 * Event data carrying one point and an optional second point.
 */
using System;
using System.Windows;

public sealed class MapPointEventArgs : EventArgs
{
    public Point Location;
    public Point? OptionalLocation;
}

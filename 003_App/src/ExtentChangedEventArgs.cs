/*
 * Event arguments that carry one geographic extent in a public field.
 */
using System;
using LorroZo.Core.Geo.Geometry;

public sealed class ExtentChangedEventArgs : EventArgs
{
    public GeographicExtent extent;
}

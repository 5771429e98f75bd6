/*
 * Defines an event-argument type that carries two lists of SidescanTrackView objects through
 * get/set method pairs, and a view model that wraps a geographic point. The view model exposes the
 * point's latitude and longitude as strings. Reading them formats the stored value through
 * CoordinateFormatter, and writing parses the string back into the wrapped point.
 */
using System;

public sealed class SegmentListEventArgs : EventArgs
{
    /// <summary>
    /// Both lists stay null until their setter is called, and each setter stores the reference it
    /// is given.
    /// </summary>
    private System.Collections.Generic.List<SidescanTrackView> segments;

    private System.Collections.Generic.List<SidescanTrackView> secondarySegments;

    public SegmentListEventArgs()
    {
    }

    public System.Collections.Generic.List<SidescanTrackView> GetSegments()
    {
        return segments;
    }

    public void SetSegments(System.Collections.Generic.List<SidescanTrackView> value)
    {
        segments = value;
    }

    public System.Collections.Generic.List<SidescanTrackView> GetSecondarySegments()
    {
        return secondarySegments;
    }

    public void SetSecondarySegments(System.Collections.Generic.List<SidescanTrackView> value)
    {
        secondarySegments = value;
    }
}

public sealed class PointViewModel : ViewModelBase
{
    private readonly LorroZo.Core.Geo.Geometry.Point point;

    public PointViewModel(LorroZo.Core.Geo.Geometry.Point source)
    {
        // Keeps whatever source.Clone() returns, and the string setters below write into that
        // object; a null source throws NullReferenceException here.
        point = source.Clone();
    }

    public LorroZo.Core.Geo.Geometry.Point Point
    {
        get
        {
            return point;
        }
    }

    public string LatitudeString
    {
        get
        {
            return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Point.Latitude);
        }

        set
        {
            // The getter and setter both pass the Latitude axis, so formatting and parsing treat
            // the string with the same axis.
            Point.Latitude = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, value);
        }
    }

    public string LongitudeString
    {
        get
        {
            return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Point.Longitude);
        }

        set
        {
            Point.Longitude = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, value);
        }
    }
}

using System;

public sealed class SegmentListEventArgs : EventArgs
{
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

<<<<<<< HEAD
public sealed class TimingEventArgs : EventArgs
{
    private System.TimeSpan start;

    private System.TimeSpan duration;

    private System.Windows.Size viewportSize;

    private D3DTextureImage position;

    public TimingEventArgs()
    {
        // Duration, viewport size and position keep their default values until they are set.
        SetStart(System.TimeSpan.Zero);
    }

    public System.TimeSpan GetStart()
    {
        return start;
    }

    public void SetStart(System.TimeSpan value)
    {
        start = value;
    }

    public System.TimeSpan GetDuration()
    {
        return duration;
    }

    public void SetDuration(System.TimeSpan value)
    {
        duration = value;
    }

    public System.Windows.Size GetViewportSize()
    {
        return viewportSize;
    }

    public void SetViewportSize(System.Windows.Size value)
    {
        viewportSize = value;
    }

    public D3DTextureImage GetPosition()
    {
        return position;
    }

    public void SetPosition(D3DTextureImage value)
    {
        position = value;
=======
public sealed class GpsDepthTrackContextMenuGenerator : LorroZo.ViewModels.ContextMenuGenerator
{
    private readonly LorroZo.ViewModels.GPSDepthTrackViewModel gpsDepthTrack;

    public GpsDepthTrackContextMenuGenerator(LorroZo.ViewModels.GPSDepthTrackViewModel track) : base(track)
    {
        gpsDepthTrack = track;
    }

    protected override System.Collections.Generic.IEnumerable<object> SingleAssetMenuItems(SelectableItem item)
    {
        // A null item gives an empty list rather than null, so callers can always enumerate the
        // result.
        if (item == null)
        {
            return new System.Collections.Generic.List<object>();
        }

        // The item's own entries come first, and segment entries are appended after them.
        System.Collections.Generic.IList<object> d = new System.Collections.Generic.List<object>(item.ProvideMenuItems());
        MosaicSegmentAsset segmentAsset = (object)item as MosaicSegmentAsset;
        if (segmentAsset != null)
        {
            foreach (object s in SegmentContextMenu.BuildSegmentMenuItems(segmentAsset.MosaicSegmentViewModel))
            {
                d.Add(s);
            }
        }

        return d;
>>>>>>> sonarvw3
    }
}

public sealed class PointViewModel : ViewModelBase
{
    private readonly LorroZo.Core.Geo.Geometry.Point point;

    public PointViewModel(LorroZo.Core.Geo.Geometry.Point source)
    {
        // The view model edits its own clone, so the text setters change that clone, not the
        // source point. A null source fails here.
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
            // Whatever ParseCoordinate returns is written straight to the latitude.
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

/*
 * Wraps a GPS depth track as a track-file list item and adds depth checks, zero-depth cleanup,
 * synthetic point timing and duplicate marking. Each operation casts Model to GPSDepthTrack and
 * edits that track's points in place.
 */
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Views;

public sealed class GpsDepthTrackItem : TrackFileItem
{
    private bool explicitPointTimes;

    public GpsDepthTrackItem(string name, string trackFilePath, string fileFormat, int id, DateTimeOffset startTime, GPSDepthTrack track, GPSSounderProfile sounderProfile, bool explicitPointTimes)
        : base(name, trackFilePath, fileFormat, id, startTime, track, sounderProfile)
    {
        ExplicitPointTimes = explicitPointTimes;
    }

    public bool ExplicitPointTimes
    {
        get { return explicitPointTimes; }
        set { explicitPointTimes = value; }
    }

    public override ImageSource TypeIcon
    {
        get { return new BitmapImage(new Uri(StringTable.Lookup(303926545))); }
    }

    public bool HasDepthValues()
    {
        // Returns true as soon as one point has a non-zero depth; an empty track gives false.
        return (Model as GPSDepthTrack).Track_points.Any(point => point.GetDepth() != 0d);
    }

    public void RemoveZeroDepthPoints()
    {
        GPSDepthTrack track = Model as GPSDepthTrack;
        // ToList copies the matches first, so the removals do not change the sequence that is
        // still being enumerated.
        foreach (DepthSample point in track.Track_points.Where(sample => sample.GetDepth() == 0d).ToList())
            track.Track_points.Remove(point);
    }

    public void ApplyTimeInterval(int interval)
    {
        // Tracks with their own point times, or a zero interval, are left untouched.
        if (interval == 0 || ExplicitPointTimes)
            return;

        GPSDepthTrack track = Model as GPSDepthTrack;
        // End time is read before the orders are rewritten so that the new start is anchored to
        // it. For example, interval 5 with 10 points gives orders 0, 5000 … 45000 and a start 50
        // seconds before the end.
        DateTimeOffset endTime = track.EndTime;
        for (int i = 0; i < track.Track_points.Count; i++)
            track.Track_points[i].SetOrder(i * interval * 1000);

        track.StartTime = endTime.AddSeconds(-1 * interval * track.Track_points.Count);
        track.UpdateTrackMinMaxValues();
    }

    public override object ToolTipValue
    {
        get { return null; }
    }

    public override void MarkDuplicates(IEnumerable<TrackFileItem> items, LayerFlags flags)
    {
        // An exact match is final; the checks against the given items, and then against the
        // workspace tracks, each stop once the status becomes exact.
        if (DuplicateStatus == DuplicateState.Exact)
            return;

        GPSDepthTrack track = Model as GPSDepthTrack;
        foreach (TrackFileItem item in items)
        {
            if (item.Model is GPSDepthTrack)
                MarkDuplicatesWith(track.duplicate_status(item.Model as GPSDepthTrack));
            if (DuplicateStatus == DuplicateState.Exact)
                break;
        }

        foreach (GPSDepthTrack other in WorkspaceManager.Instance.WorkspaceAssets[typeof(GPSDepthTrack)])
        {
            MarkDuplicatesWith(track.duplicate_status(other));
            if (DuplicateStatus == DuplicateState.Exact)
                return;
        }
    }
}

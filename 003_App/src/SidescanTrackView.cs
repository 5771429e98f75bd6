using LorroZo.Models;
using LorroZo.Models.Mosaic;
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.ViewModels.Mosaic;

/// <summary>
/// A Collection of SidescanSoundings along with parameters defining the extent of the soundings.
/// </summary>
public sealed class SidescanTrackView : ICloneable
{
    private SidescanMosaic _mosaic;
    private readonly GPSDepthTrack _track;
    private long _id;
    private SidescanMosaicSettings _overrideproperties;
    private int _starttimeMS;
    private int _endTimeMS;
    private float _depthOffset;
    private int loadedSegmentCount;
    private int _minFilter = int.MinValue;
    private int _maxFilter = int.MaxValue;
    private SidescanRange _rangeStarboard = SidescanRange.MaxValue, _rangePort = SidescanRange.MaxValue;
    private bool _visible = true;

    /// <summary>
    /// Create a collection from Track and Segments
    /// </summary>
    public SidescanTrackView(GPSDepthTrack track, SidescanMosaic mosaic, int loaded_segments, int startTimeMS = int.MinValue, int endTimeMS = int.MaxValue, SidescanMosaicSettings overrideproperties = null, long ida = -1)
    {
        _mosaic = mosaic;
        _track = track;
        Id = ida;
        // A settings object always exists, so Properties is never null after construction.
        _overrideproperties = overrideproperties ?? new SidescanMosaicSettings(-1);

        SetIndex(loaded_segments);

        if (track.Track_points.Count > 0)
        {
            StartTimeMS = Math.Max(startTimeMS, track.Track_points[0].GetOrder());
            EndTimeMS = Math.Min(endTimeMS, track.Track_points[track.Track_points.Count - 1].GetOrder());
        }
    }

    public SidescanMosaic GetMosaic() { return _mosaic; }
    /// <summary>
    /// The track the mosaic is derived from.
    /// </summary>
    public GPSDepthTrack Track { get => _track; }

    public long Id { get => _id; set => _id = value; }

    /// <summary>
    /// Stored values from the database override the defaults. Any failure while looking them up is
    /// ignored and the defaults are returned.
    /// </summary>
    public static SidescanTrackView FromTrack(GPSDepthTrack track, SidescanMosaic mosaic)
    {
        SidescanTrackView result = new SidescanTrackView(track, mosaic, mosaic?.SidescanSegments?.Count ?? 0);
        try
        {
            // check if exists in db. use that.
            var existing = new SegmentRepository(WorkspaceManager.Instance.DB).FindByTrack(track);
            if (existing != null)
            {
                result.DepthOffset = existing.DepthOffset;
                result.RangePort = existing.RangePort;
                result.RangeStarboard = existing.RangeStarboard;
                // Both setters clamp against the track window only, not against each other, so the
                // restored range never extends past the current track.
                result.SetEffectiveEnd(existing.GetEffectiveEnd());
                result.SetEffectiveStart(existing.GetEffectiveStart());
                result._overrideproperties = existing.Properties.Clone() as SidescanMosaicSettings;
            }
        }
        catch (Exception e)
        {

        }
        return result;
    }

    public SidescanMosaicSettings Properties { get => _overrideproperties; }

    /// <summary>
    /// The sidescan channels the track has a sonar file for.
    /// </summary>
    public List<ChannelKey> GetChannelKeys()
    {
        return Enum.GetValues(typeof(ChannelKey)).Cast<ChannelKey>()
            .Where(k => Track.Filenames.ContainsKey((int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(k))).ToList();
    }

    /// <summary>
    /// The start time of the mosaic in world time.
    /// </summary>
    public int StartTimeMS { get => _starttimeMS; set => _starttimeMS = value; }
    /// <summary>
    /// The end time of the mosaic in world time.
    /// </summary>
    public int EndTimeMS { get => _endTimeMS; set => _endTimeMS = value; }

    /// <summary>
    /// Much depth to offset the soundings...
    /// </summary>
    public float DepthOffset { get => _depthOffset; set => _depthOffset = value; }

    public int GetEffectiveStart()
    {
        // The effective window is the intersection of the track window and the filter. The filters
        // start unbounded.
        return Math.Max(StartTimeMS, _minFilter);
    }

    public void SetEffectiveStart(int value)
    {
        // The stored filter is clamped against StartTimeMS as it is when the call is made. The
        // getter clamps again, so a later change to StartTimeMS still applies.
        _minFilter = Math.Max(StartTimeMS, value);
    }

    public int GetEffectiveEnd()
    {
        return Math.Min(_maxFilter, EndTimeMS);
    }

    public void SetEffectiveEnd(int value)
    {
        _maxFilter = Math.Min(EndTimeMS, value);
    }

    /// <summary>
    /// The range to use for the starboard side..
    /// </summary>
    public SidescanRange RangeStarboard { get => _rangeStarboard; set => _rangeStarboard = value; }
    /// <summary>
    /// The range to use for the port side.
    /// </summary>
    public SidescanRange RangePort { get => _rangePort; set => _rangePort = value; }
    /// <summary>
    /// Sets whether the collection is visible or not.
    /// </summary>
    public bool Visible { get => _visible; set => _visible = value; }

    public int GetIndex()
    {
        return loadedSegmentCount;
    }

    public void SetIndex(int value)
    {
        loadedSegmentCount = value;
    }
    /// <summary>
    /// Clone the mosaic collection
    /// </summary>
    public object Clone()
    {
        // Passing the times through the constructor clamps them against the track again.
        SidescanTrackView v = new SidescanTrackView(Track, _mosaic, GetIndex(), StartTimeMS, EndTimeMS)
        {
            Visible = Visible,
            RangePort = RangePort,
            RangeStarboard = RangeStarboard
        };
        v.SetEffectiveEnd(GetEffectiveEnd());
        v.SetEffectiveStart(GetEffectiveStart());
        v.SetIndex(GetIndex());
        v.DepthOffset = DepthOffset;
        // Settings are deep-copied so edits to the clone don't affect this view. The track and
        // mosaic stay shared.
        v._overrideproperties = this.Properties.Clone() as SidescanMosaicSettings;
        return v;
    }

    public void SetMosaic(SidescanMosaic mosaic)
    {
        _mosaic = mosaic;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.WeakEventListeners;

/// <summary>
/// Presents several depth tracks as one series, keeping their combined extent and depth range
/// current as tracks change.
/// </summary>
public sealed class GpsTrackCollection : ViewModelBase2, IEnumerable<DepthSample>, ITrackSeries, INotifyPropertyChanged, ITrackChangeSource
{
    /// <summary>
    /// Listeners are weak, so this collection does not keep component tracks alive, nor they it.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> trackChangedEventListener_;
    private readonly WeakEventListener<EventArgs> trackChangedListener_;
    private bool suspend_updates_;
    private System.Collections.ObjectModel.ObservableCollection<GPSDepthTrack> ComponentTracks_;
    private GeographicExtent Extent_;
    private double MinDepth_;
    private double MaxDepth_;

    public GpsTrackCollection(List<GPSDepthTrack> tracks = null)
    {
        trackChangedEventListener_ = new WeakEventListener<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>(TracksChangedHandler));
        trackChangedListener_ = new WeakEventListener<EventArgs>(new EventHandler<EventArgs>(TrackChangedHandler));
        if (tracks != null)
        {
            AddTracks(tracks);
        }
    }

    /// <summary>
    /// An Enumerator yielding all the <see cref="DepthSample"/>s in Component tracks
    /// </summary>
    /// <returns></returns>
    public IEnumerator<DepthSample> GetEnumerator()
    {
        foreach (var component in ComponentTracks)
        {
            foreach (var tp in component.Track_points)
            {
                yield return tp;
            }
        }
    }

    /// <summary>
    /// An Enumerator yielding all the <see cref="DepthSample"/>s in Component tracks
    /// </summary>
    /// <returns></returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Suspends refreshing the collection's properties when a component track changes
    /// </summary>
    /// <param name="suspended">True to suspend refreshing, false to refresh and resume</param>
    public void suspend_updates(bool suspended)
    {
        // Refresh happens before the flag is cleared so changes made while suspended are caught up
        // in one pass.
        if (!suspended)
            RefreshParallelTrackProperties();

        suspend_updates_ = suspended;
    }

    /// <summary>
    /// Event handler to be called when a component track raises the 
    /// System.ComponentModel.PropertyChanged event. Calls RecalculateDepthRange
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TracksChangedHandler(object sender, EventArgs e)
    {
        RecalculateDepthRange();
    }

    private void TrackChangedHandler(object sender, EventArgs e)
    {
        if (!suspend_updates_)
            RefreshParallelTrackProperties();
    }

    /// <summary>
    /// Adds a Track to the collection of <see cref="GPSDepthTrack"/>s
    /// </summary>
    public void AddTrack(GPSDepthTrack track)
    {
        // Duplicates are skipped, so a track is never listened to twice.
        if (!ContainsTrack(track))
        {
            AddTracks(new List<GPSDepthTrack> { track });
        }
    }

    /// <summary>
    /// Removes a track from the collection of <see cref="GPSDepthTrack"/>s
    /// </summary>
    /// <param name="track"></param>
    public void RemoveTrack(GPSDepthTrack track)
    {
        if (ContainsTrack(track))
        {
            PropertyChangedEventManager.RemoveListener(track, trackChangedEventListener_, nameof(DepthRange));
            TrackChangedEventListenerManager.RemoveListener(track, trackChangedListener_);
            ComponentTracks.Remove(track);
        }
        // Refresh runs even when the track was not present, which still raises TrackChanged.
        RefreshParallelTrackProperties();
    }

    /// <summary>
    /// Returns true if the <see cref="GPSDepthTrack"/> is among the collection of component tracks
    /// </summary>
    /// <param name="track"></param>
    /// <returns></returns>
    public bool ContainsTrack(GPSDepthTrack track)
    {
        return ComponentTracks.Contains(track);
    }

    /// <summary>
    /// Adds the specified collection of <see cref="GPSDepthTrack"/> to the collection of component tracks
    /// </summary>
    /// <param name="tracks_to_add">Component tracks to add</param>
    /// <returns>The tracks which were successfully added</returns>
    public List<GPSDepthTrack> AddTracks(List<GPSDepthTrack> tracks_to_add)
    {
        var ret = new List<GPSDepthTrack>();

        foreach (var track in tracks_to_add)
        {
            if (!ContainsTrack(track))
            {
                ComponentTracks.Add(track);
                ret.Add(track);
                PropertyChangedEventManager.AddListener(track, trackChangedEventListener_, nameof(DepthRange));
                TrackChangedEventListenerManager.AddListener(track, trackChangedListener_);
            }
        }

        // Refresh runs even when nothing was added, so an empty input still raises TrackChanged.
        RefreshParallelTrackProperties();
        return ret;
    }

    /// <summary>
    /// Recalculates MaxDepth and MinDepth
    /// </summary>
    public void RecalculateDepthRange()
    {
        // With no tracks the loop does not run, leaving MinDepth at double.MaxValue and MaxDepth
        // at double.MinValue.
        var max = double.MinValue;
        var min = double.MaxValue;
        foreach (var track in ComponentTracks)
        {
            max = Math.Max(max, track.MaxDepth);
            min = Math.Min(min, track.MinDepth);
        }
        // The backing fields are written directly, so only DepthRange change is raised, not
        // MinDepth or MaxDepth.
        MinDepth_ = min;
        MaxDepth_ = max;
        OnPropertyChanged(nameof(DepthRange));
    }

    /// <summary>
    /// The range between the minimum and maximum depths
    /// </summary>
    public double DepthRange => MaxDepth_ - MinDepth_;

    /// <summary>
    /// Recalculates the following properties:
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="Extent"/></description>
    /// </item>
    /// <item>
    /// <description><see cref="MaxDepth"/></description>
    /// </item>
    /// <item>
    /// <description><see cref="MinDepth"/></description>
    /// </item>
    /// </list>
    /// </summary>
    private void RefreshParallelTrackProperties()
    {
        GeographicExtent extent = null;

        // The extent is the union of all track extents; with no tracks it stays null.
        foreach (var track in ComponentTracks)
        {
            extent = (extent == null) ? track.Extent : extent.Union(track.Extent);
        }

        RecalculateDepthRange();
        Extent = extent;
        // Raised after the extent and depth range are updated, so handlers see the new values.
        TrackChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the component <see cref="GPSDepthTrack"/>s
    /// </summary>
    public IEnumerable<GPSDepthTrack> Tracks => ComponentTracks;

    /// <summary>
    /// Livetrack changed event handler
    /// </summary>
    public LiveTrackChanged LiveTrackChanged { get; set; }

    /// <summary>
    /// Collection of component <see cref="GPSDepthTrack"/>s
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<GPSDepthTrack> ComponentTracks
    {
        // Created on first access, because AddTracks runs from the constructor and reads this
        // property.
        get { return ComponentTracks_ ?? (ComponentTracks_ = new System.Collections.ObjectModel.ObservableCollection<GPSDepthTrack>()); }
    }

    /// <summary>
    /// Per-track settings have no single value for a group of tracks; these members throw to
    /// callers.
    /// </summary>
    public int ConeAngle { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    public int KeelOffset_cm { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    public TideStation TideStation { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    public double MaxLatitude => throw new NotSupportedException();

    public double MaxLongitude => throw new NotSupportedException();

    public double MinLatitude => throw new NotSupportedException();

    public double MinLongitude => throw new NotSupportedException();

    /// <summary>
    /// A <see cref="GeographicExtent"/> representing the union of the extents of all the component tracks
    /// </summary>
    public GeographicExtent Extent
    {
        get { return Extent_; }
        private set { Extent_ = value; OnPropertyChanged(nameof(Extent)); }
    }

    /// <summary>
    /// Minimum depth of the component tracks
    /// </summary>
    public double MinDepth
    {
        get { return MinDepth_; }
        private set { MinDepth_ = value; OnPropertyChanged(nameof(MinDepth)); }
    }

    /// <summary>
    /// Maximum depth of the component tracks
    /// </summary>
    public double MaxDepth
    {
        get { return MaxDepth_; }
        private set { MaxDepth_ = value; OnPropertyChanged(nameof(MaxDepth)); }
    }

    public DateTimeOffset StartTime => throw new NotSupportedException();

    public DateTimeOffset EndTime => throw new NotSupportedException();

    public TimeZoneInfo TimeZone { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    public BottomHardnessSource hardness_manager => throw new NotSupportedException();

    /// <summary>
    /// Deletes the specified collection of <see cref="DepthSample"/> from their respective <see cref="GPSDepthTrack"/>s
    /// </summary>
    /// <param name="trackPointsToDelete"></param>
    public void DeleteTrackPoints(IList<DepthSample> trackPointsToDelete)
    {
        var trackPoints = new Dictionary<GPSDepthTrack, List<DepthSample>>();
        // Points are grouped by their owning track so each track deletes its points in one call.
        foreach (var tp in trackPointsToDelete)
        {
            // Points whose track is not a component are still sent to that track for deletion.
            if (!trackPoints.TryGetValue(tp.Track, out List<DepthSample> points))
            {
                points = new List<DepthSample>();
                trackPoints[tp.Track] = points;
            }
            points.Add(tp);
        }
        foreach (var track in trackPoints)
        {
            track.Key.DeleteTrackPoints(track.Value);
        }
    }

    public void AddTrackPoints(IList<DepthSample> trackPointsToAdd)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Crops the component tracks to the specified latitude and longitude range
    /// </summary>
    /// <param name="range">The range to maintain in the track</param>
    /// <returns></returns>
    public IList<DepthSample> CropToRange(GeographicExtent range)
    {
        var removed = new List<DepthSample>();
        foreach (var track in ComponentTracks)
        {
            // The removed points of all tracks are joined in component track order.
            removed.AddRange(track.CropToRange(range));
        }
        return removed;
    }

    /// <summary>
    /// Deletes all <see cref="DepthSample"/>s which lie within the specified range
    /// </summary>
    /// <param name="range">The range to delete</param>
    public IList<DepthSample> DeleteRange(GeographicExtent range)
    {
        var removed = new List<DepthSample>();
        foreach (var track in ComponentTracks)
        {
            removed.AddRange(track.DeleteRange(range));
        }
        return removed;
    }

    /// <summary>
    /// Deletes all track points which fall outside the specified depth range
    /// </summary>
    /// <param name="minDepth"></param>
    /// <param name="maxDepth"></param>
    /// <param name="range"></param>
    public IList<DepthSample> ApplyDepthFilter(double minDepth, double maxDepth, GeographicExtent range)
    {
        var removed = new List<DepthSample>();
        foreach (var track in ComponentTracks)
        {
            removed.AddRange(track.ApplyDepthFilter(minDepth, maxDepth, range));
        }
        return removed;
    }

    public void DeleteTrackPoint(DepthSample trackPoint)
    {
        throw new NotSupportedException();
    }

    public BottomHardnessSource HardnessLayerManager => throw new NotSupportedException();

    /// <summary>
    /// Occurs when the collection's properties have been refreshed
    /// </summary>
    public event TrackChangedHandler TrackChanged;
}

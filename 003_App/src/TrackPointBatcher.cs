using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using LorroZo.Models;
using LorroZo.WeakEventListeners;

/// <summary>
/// Class to read GPS Tracks from a live GPS connection and create a GPSDepthTrack from it
/// </summary>
public sealed class TrackPointBatcher
{
    // The GPSDepthTrack generated from live data
    GPSDepthTrack _Track;
    // The listener for new track points
    private readonly WeakEventListener<ValueChangedEventArgs2> trackPointListener;
    // The default update frequency for UI Threads if not specified
    int _UpdateFrequency = 10;

    private readonly object NewTrackPointLock = new object();

    int _UpdateFreq;

    private readonly List<DepthSample> NewTrackPointCache;

    DispatcherTimer AdditionalTrackPointUpdateTimer;

    /// <summary>
    /// Create the live track reader
    /// </summary>
    public TrackPointBatcher(GPSDepthTrack InTrack)
    {
        // Set the track
        Track = InTrack;
        // Set the listener
        trackPointListener = new WeakEventListener<ValueChangedEventArgs2>(new EventHandler<ValueChangedEventArgs2>((sender, e) =>
        {
            // Add the point
            DepthSample p = new DepthSample(e.GetValue(), Track);
            // The order is the elapsed milliseconds since the track started, so points sort by
            // arrival time; the int cast overflows after about 24.8 days of recording.
            p.SetOrder((int)(DateTimeOffset.Now - Track.StartTime).TotalMilliseconds);
            // The cache is drained on the dispatcher thread by the timer tick, so adds and the
            // copy-and-clear must share this lock.
            lock (NewTrackPointLock)
                NewTrackPointCache.Add(p);
            Track.AddTrackPoint(p);
            // Callback
            HandleNewGPSPoint();
        }));
        // Add the event listener for a new track point
        NewTrackPointEventManager.AddListener(trackPointListener);
        // Set the update frequency for the UI threaded properties
        UpdateFrequency = _UpdateFrequency;
        // The cache is assigned only after the listener is registered, so a point arriving in
        // between would hit a null list.
        NewTrackPointCache = new List<DepthSample>();
    }

    /// <summary>
    /// The track the live points are added to
    /// </summary>
    public GPSDepthTrack Track
    {
        get
        {
            return _Track;
        }

        private set
        {
            _Track = value;
        }
    }


    /// <summary>
    /// Setting for how quickly the UI Threaded properties update in seconds
    /// </summary>
    public int UpdateFrequency
    {
        get
        {
            return _UpdateFreq;
        }
        set
        {
            _UpdateFreq = value;
        }
    }

    private void HandleNewGPSPoint()
    {
        // Only one timer exists at a time; points arriving before it fires are batched into that
        // single tick.
        if (AdditionalTrackPointUpdateTimer == null)
            AdditionalTrackPointUpdateTimer = new DispatcherTimer(TimeSpan.FromSeconds(UpdateFrequency), DispatcherPriority.Background, NewTrackPointUpdateTimerTick, Application.Current.Dispatcher);
    }

    private void NewTrackPointUpdateTimerTick(object sender, EventArgs e)
    {
        // A DispatcherTimer repeats, so it is stopped and dropped here; the next incoming point
        // starts a fresh one-shot timer.
        AdditionalTrackPointUpdateTimer.Stop();
        AdditionalTrackPointUpdateTimer = null;

        Track.LiveTrackChanged?.Invoke(Track, new EventArgs());

        List<DepthSample> PublishingList = new List<DepthSample>();
        // Copy then clear under the lock so points added during publishing wait for the next tick
        // rather than being lost.
        lock (NewTrackPointLock)
        {
            PublishingList = new List<DepthSample>(NewTrackPointCache);
            NewTrackPointCache.Clear();
        }

        if(PublishingList.Count > 0)
            new AssignPointsToTrack(Track, PublishingList).getExecute()();
    }

    /// <summary>
    /// Stops listening for new track points
    /// </summary>
    public void Detach()
    {
        // Remove the track listener
        NewTrackPointEventManager.RemoveListener(trackPointListener);
        // Stopping the timer here discards any points still waiting in the cache.
        AdditionalTrackPointUpdateTimer?.Stop();

        // Update track's min and max coordinate
        Track.UpdateTrackMinMaxValues();
    }
}

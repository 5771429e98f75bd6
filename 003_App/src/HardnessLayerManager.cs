/*
 * Tracks which bottom-hardness types the GPS depth tracks carry and keeps one HardnessTrackLayer
 * per type. A weak collection-changed subscription reruns discovery, then creates layers for newly
 * seen types, then raises a change for HardnessLayers. Discovery must run before generation or new
 * types would not be found. Visibility changes and track additions or removals are passed on to
 * every layer, and the contour, smoothing and opacity settings are stored values, with only the
 * paired contour limits checked.
 */
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

public sealed class HardnessLayerManager : BottomHardnessSource
{
    #region Private Fields

    private eBottomType _activeBottomType;
    /// <summary>
    /// Kept in a field because the WPF weak event manager holds listeners only weakly, and without
    /// this reference collection changes could stop arriving.
    /// </summary>
    protected readonly WeakEventListener<NotifyCollectionChangedEventArgs> collectionChangedListener;
    private readonly ObservableCollection<GPSDepthTrack> _gpsDepthTracks;
    private readonly Project _project;

    private int _contourLowerLimit;
    private int _numContours = 6;
    private int _smoothing = 12;
    /// <summary>
    /// Starts at MAX_NUM_CONTOURS (8) while the lower limit starts at 0, so the pair is in order
    /// from the start.
    /// </summary>
    private int _contourUpperLimit = MAX_NUM_CONTOURS;

    #endregion Private Fields

    #region Public Constructors

    public HardnessLayerManager(Project project, ObservableCollection<GPSDepthTrack> gpsDepthTracks)
    {
        _gpsDepthTracks = gpsDepthTracks;
        _project = project;
        collectionChangedListener = new WeakEventListener<NotifyCollectionChangedEventArgs>((sender, e) =>
        {
            FindAvailableLayers();
            GenerateLayersWithCurrentHardnessDataSets();
            OnPropertyChanged(nameof(HardnessLayers));
        });
        // Discovery does not run here, so layers appear only after the first change to the track
        // collection.
        CollectionChangedEventManager.AddListener(_gpsDepthTracks, collectionChangedListener);
    }

    #endregion Public Constructors

    public void SetHardnessLayersVisible(bool visible)
    {
        foreach (var hl in HardnessLayers)
        {
            (hl.Value as HardnessTrackLayer).SetSuspended(!visible);
        }
    }

    public eBottomType ActiveBottomType
    {
        get { return _activeBottomType; }
        set
        {
            _activeBottomType = value;
        }
    }

    private void GenerateLayersWithCurrentHardnessDataSets()
    {
        // Only types without a layer get one, so repeated changes add no duplicates, and layers
        // whose type is gone are left in place.
        foreach (var bottomType in AvailableHardnessTypes.Where(a => !HardnessLayers.ContainsKey(a)).Select(CreateHardnessTrackLayer))
        {
            AddHardnessLayer(bottomType);
            // The loader returns a delegate that is invoked at once, so the new layer's tracks are
            // generated as soon as it is registered.
            new HardnessLayerLoader(_project, bottomType).GenerateHardnessTracksForHardnessLayerBasedOnSelectedParameters().Invoke();
        }
    }

    public void SetLayerTracks(List<GPSDepthTrack> gpsTracks)
    {
        foreach (var hl in HardnessLayers)
        {
            (hl.Value as HardnessTrackLayer).AddTracks(gpsTracks);
        }
    }

    public void RefreshLayerTracks(List<GPSDepthTrack> gpsTracks)
    {
        foreach (var hl in HardnessLayers)
        {
            (hl.Value as HardnessTrackLayer).RemoveTracks(gpsTracks);
        }
    }

    private void FindAvailableLayers()
    {
        // Rebuilt from scratch on each run, and the Contains check keeps each type once even when
        // many tracks report it.
        AvailableHardnessTypes.Clear();
        foreach (var gpsTrack in _gpsDepthTracks)
        {
            if (gpsTrack.hardness_manager.HasHardness)
            {
                foreach (var hardnessType in gpsTrack.hardness_manager.AvailableHardnessTypes)
                {
                    if (!AvailableHardnessTypes.Contains(hardnessType))
                    {
                        AvailableHardnessTypes.Add(hardnessType);
                    }
                }
            }
        }
        // Composite is derived rather than reported by tracks: tracks with {E1} and {PeakSV} yield
        // E1, PeakSV and Composite.
        if (AvailableHardnessTypes.Contains(eBottomType.E1) && AvailableHardnessTypes.Contains(eBottomType.PeakSV))
        {
            AvailableHardnessTypes.Add(eBottomType.Composite);
        }
        OnPropertyChanged(nameof(HardnessLayers));
    }

    public int NumContours
    {
        get { return _numContours; }
        set
        {
            _numContours = value;
        }
    }

    public int Smoothing
    {
        get { return _smoothing; }
        set
        {
            _smoothing = value;
        }
    }

    public static int MIN_NUM_CONTOURS { get; } = 3;
    public static int MAX_NUM_CONTOURS { get; } = 8;

    public int ContourUpperLimit
    {
        get
        { return _contourUpperLimit; }
        // A value below the lower limit is silently ignored, so to move both limits up from (0,8)
        // to (9,10), set the upper limit first.
        set { if (value >= ContourLowerLimit) { _contourUpperLimit = value; } }
    }

    public int ContourLowerLimit
    {
        get
        { return _contourLowerLimit; }
        set
        {
            // Mirror check: with the upper limit at 8, setting 9 leaves the lower limit unchanged.
            if (value <= ContourUpperLimit)
                _contourLowerLimit = value;
        }
    }

    private double _hardnessLayerOpacity = 1;

    public double ContourOpacity
    {
        get
        {
            return _hardnessLayerOpacity;
        }
        set {
            _hardnessLayerOpacity = value;
        }
    }

    private HardnessTrackLayer CreateHardnessTrackLayer(eBottomType bottomType)
    {
        return new HardnessTrackLayer(new HardnessSettings(), _gpsDepthTracks, bottomType, this);
    }
}

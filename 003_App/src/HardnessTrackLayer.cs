/*
 * Exposes per-point hardness readings from a shared collection of GPS depth tracks as a hardness
 * layer for one bottom type. Each track's hardness manager is watched through one weak listener.
 * An update recomputes the layer's unfiltered and filtered min and max, then raises
 * HardnessLayerUpdated when the update's bottom type matches. SetSuspended(true) makes such
 * updates do nothing until it is called with false. The Composite type averages the other track
 * layers' normalised E1, E2 and PeakSV values, so it reads those layers' current min and max from
 * the manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using LorroZo.Models;
using LorroZo.WeakEventListeners;

public sealed class HardnessTrackLayer : HardnessLayer
{
    WeakEventListener<HardnessUpdatedArgs> _WeakGPSTrackUpdated;
    HardnessLayerManager _HardnessLayers;
    bool _bypass_update;

    private ObservableCollection<GPSDepthTrack> _Tracks;

    protected readonly WeakEventListener<NotifyCollectionChangedEventArgs> collectionChangedHandler;
    protected readonly WeakEventListener<ValueChangedEventArgs> layerChangedHandler;

    /// <summary>
    /// Constructor for the HardnessTrackLayer class
    /// Takes parameter tracks
    /// </summary>
    public HardnessTrackLayer(HardnessSettings settings, ObservableCollection<GPSDepthTrack> tracks, eBottomType b, HardnessLayerManager _hardnesslayers) : base(settings, b)
    {
        // The collection is kept by reference, so tracks its owner later adds to it are included
        // in recomputes and enumeration.
        _Tracks = tracks;
        _HardnessLayers = _hardnesslayers;
        _WeakGPSTrackUpdated = new WeakEventListener<HardnessUpdatedArgs>(this._CollectionChanged);

        foreach (var track in _Tracks)
        {
            HardnessUpdatedEventManager.AddListener(track.hardness_manager, _WeakGPSTrackUpdated);
        }

        // Ranges are computed at construction so min and max are usable before any update arrives.
        RaiseChanged();
    }


    public void SetSuspended(bool Bypass)
    {
        if (!Bypass)
        {
            // On resume the range is recomputed and the event raised while the flag is still set;
            // the flag is cleared only afterwards.
            RaiseChanged();
            if(HardnessLayerUpdated != null) { HardnessLayerUpdated(this, new HardnessUpdatedArgs()); }
        }

        _bypass_update = Bypass;
    }

    private void _CollectionChanged(object sender, HardnessUpdatedArgs changed)
    {
        //if we bypass, don't do anything
        if (!_bypass_update)
        {
            RaiseChanged();

            // The range is recomputed for any bottom type, but a redraw is signalled only for this
            // layer's own type.
            if (HardnessLayerUpdated != null && changed.GetBottomType() == bottom_type)
            {
                HardnessLayerUpdated(this, new HardnessUpdatedArgs());
            }
        }
    }

    protected override void RaiseChanged()
    {
        if (_Tracks == null)
        {
            return;
        }

        // Starting from the opposite extremes lets the first real reading replace both; if no
        // point has a reading, they stay at these extremes.
        filterless_max_hardness = double.MinValue;
        filterless_min_hardness = double.MaxValue;
        double hardness;

        foreach (var track in _Tracks)
        {
            foreach (var point in track.Track_points)
            {
                // The range uses isWhiteList false, while enumeration and GetHardness pass true.
                hardness = ComputeSample(point, track.hardness_manager, false).GetValue();
                
                //skip points that aren't on a hardness layer - their raw value will be -1
                if(hardness != -1)
                {
                    filterless_min_hardness = Math.Min(filterless_min_hardness, hardness);
                    filterless_max_hardness = Math.Max(filterless_max_hardness, hardness);
                }
            }
        }

        //Now apply the filter
        min_hardness = ApplyValueFilter(filterless_min_hardness);
        // The unfiltered range stays in the filterless fields; _RawHardness reads the filtered
        // min_hardness and max_hardness.
        max_hardness = ApplyValueFilter(filterless_max_hardness);
    }

    public override IEnumerator<HardnessCell> GetEnumerator()
    {
        foreach (var track in _Tracks)
        {
            foreach (var point in track.Track_points)
            {
                var current_reading = ComputeSample(point, track.hardness_manager, true);
                
                // Only readings that hold a value are enumerated.
                if(current_reading.HasValue())
                {
                    yield return current_reading;
                }
            }
        }
    }

    private void _HardnessLayersChanged(object sender, ValueChangedEventArgs e)
    {
        RaiseChanged();
    }

    public void AddTracks(List<GPSDepthTrack> added_tracks)
    {
        //Add listener to all of the added tracks
        foreach (var t in added_tracks)
        {
            // This only subscribes; the tracks are counted by RaiseChanged only if they are
            // already in the collection given to the constructor.
            HardnessUpdatedEventManager.AddListener(t.hardness_manager, _WeakGPSTrackUpdated);
        }
        //update layer hardness values
        RaiseChanged();
        //redraw
        if (HardnessLayerUpdated != null)
        {
            // Raised even while updates are suspended, since this path does not check the bypass
            // flag.
            HardnessLayerUpdated(this, new HardnessUpdatedArgs());
        }

    }

    public void RemoveTracks(List<GPSDepthTrack> removed_tracks)
    {
        //Remove listener from all of the removed tracks
        foreach (var t in removed_tracks)
        {
            // Unsubscribing alone does not drop these tracks from the range; RaiseChanged still
            // walks whatever the shared collection holds.
            HardnessUpdatedEventManager.RemoveListener(t.hardness_manager, _WeakGPSTrackUpdated);
        }
        //update layer hardness values
        RaiseChanged();
        //redraw
        if (HardnessLayerUpdated != null)
        {
            HardnessLayerUpdated(this, new HardnessUpdatedArgs());
        }
    }

    private double _RawHardness(HardnessTrackLayer layer, DepthSample GPSPoint, BottomHardnessSource hardnessManager)
    {
        double theval = layer.AdjustValue(GPSPoint.GetStoredHardness(layer.bottom_type), GPSPoint.GetAdjustedDepth(), true);

        // Equal min and max hardness on the managed layer gives a zero range, which normalises to 0.
        double range = _HardnessLayers.HardnessLayers[layer.bottom_type].max_hardness - _HardnessLayers.HardnessLayers[layer.bottom_type].min_hardness;
        // Scales into the managed layer's range, e.g. min 10, max 30 and value 20 give (20 - 10) /
        // 20 = 0.5; a -1 reading is passed through unchanged.
        return theval == -1 ? -1 : range == 0 ? 0 : (theval - _HardnessLayers.HardnessLayers[layer.bottom_type].min_hardness) / range;
    }

    /// <summary>
    /// Gets the Hardness value for the current point, or -1 if the point's track has no hardness manager
    /// </summary>
    public override double GetHardness(DepthSample GPSPoint)
    {
        if (GPSPoint.Track.hardness_manager != null)
        {
            return ComputeSample(GPSPoint, GPSPoint.Track.hardness_manager, true).GetValue();
        }
        else { return -1; }
    }

    /// <summary>
    /// Gets the reading for a single trackpoint
    /// </summary>
    public HardnessCell ComputeSample(DepthSample GPSPoint, BottomHardnessSource hm, bool isWhiteList)
    {
        if (this.bottom_type == eBottomType.Composite)  // If looking at a Composite Hardness Layer
        {
            // Composite draws only on these three types, and only on those registered in the
            // manager.
            var load = new System.Collections.Generic.List<eBottomType> { eBottomType.E1, eBottomType.E2, eBottomType.PeakSV };

            var summedValues = new System.Collections.Generic.List<double>();

            foreach (var k in load)
            {
                if (_HardnessLayers.HardnessLayers.ContainsKey(k))
                {
                    var _test = _RawHardness(_HardnessLayers.HardnessLayers[k] as HardnessTrackLayer, GPSPoint, hm);
                    if (_test != -1)
                    {
                        summedValues.Add(_test);
                    }
                }
            }

            double avgloaded = -1;

            if (summedValues.Count > 0)
            {
                double sum = 0.0;
                foreach (var i in summedValues)
                {
                    sum += i;
                }

                // Mean of the normalised values scaled by 100, e.g. 0.2 and 0.6 give 40; with none
                // available, -1 goes to AdjustValue.
                avgloaded = sum / summedValues.Count * 100;
            }
            return new HardnessCell((Double)GPSPoint.Latitude, (Double)GPSPoint.Longitude, GPSPoint.GetAdjustedDepth(), AdjustValue(avgloaded, GPSPoint.GetAdjustedDepth(), isWhiteList));
        }
        else
        {
            // Other types use the stored hardness for this layer's bottom type directly, without
            // normalising.
            return new HardnessCell((Double)GPSPoint.Latitude, (Double)GPSPoint.Longitude, GPSPoint.GetAdjustedDepth(), AdjustValue(GPSPoint.GetStoredHardness(bottom_type), GPSPoint.GetAdjustedDepth(), isWhiteList));
        }
    }
}

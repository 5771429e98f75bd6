/*
 * Declares a track series: an enumerable of depth samples with bounds, depth and time ranges,
 * editing operations, tide and hardness sources, and two change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

namespace LorroZo.Models
{
    public delegate void LiveTrackChanged(object sender,EventArgs args);
}

public interface ITrackSeries: IEnumerable<DepthSample>, INotifyPropertyChanged, ITrackChangeSource
{
    IEnumerable<GPSDepthTrack> Tracks { get; }
    /// <summary>
    /// LiveTrackChanged is a settable delegate property, while TrackChanged below is a true event,
    /// so only the former can be read or overwritten by outside callers.
    /// </summary>
    LiveTrackChanged LiveTrackChanged { get; set; }
    int ConeAngle { get; set; }
    int KeelOffset_cm { get; set; }
    TideStation TideStation { get; set; }
    double MaxLatitude { get; }
    double MaxLongitude { get; }
    double MinLatitude { get; }
    double MinLongitude { get; }
    GeographicExtent Extent { get; }
    double MinDepth { get; }
    double MaxDepth { get; }
    DateTimeOffset StartTime { get; }
    DateTimeOffset EndTime { get; }
    TimeZoneInfo TimeZone { get; set; }
    BottomHardnessSource hardness_manager { get; }

    void DeleteTrackPoints(IList<DepthSample> pings);

    void AddTrackPoints(IList<DepthSample> pings);

    IList<DepthSample> CropToRange(GeographicExtent bounds);

    IList<DepthSample> DeleteRange(GeographicExtent bounds);

    IList<DepthSample> ApplyDepthFilter(double MinDepth, double MaxDepth, GeographicExtent bounds);

    void DeleteTrackPoint(DepthSample p);

    void suspend_updates(bool can_update);

}

public interface ITrackChangeSource
{
    event TrackChangedHandler TrackChanged;
}

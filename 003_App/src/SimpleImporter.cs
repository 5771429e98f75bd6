using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core;
using LorroZo.Models;

/// <summary>
/// Reads a sounder's own log (the reader its extension picks, see SonarReaderFactory) into one
/// depth track: the valid records of the first sonar type in type order, each a sample at the
/// record's position, its depth in centimetres, its order the milliseconds from the first record
/// (a record's channel holds its time in milliseconds). The log holds no date, so the track
/// starts now, unless the caller sets the start.
/// </summary>
internal sealed class SimpleImporter : ISounderProfileReader
{
    public List<TrackFileItem> ReadProfiles(string path, string name, GPSSounderProfile profile)
    {
        var channels = new SortedDictionary<eSonarType, List<DepthSample>>();
        foreach (SonarRecord record in SonarReaderFactory.CreateReader(path, profile))
        {
            if (!record.GetIsValid())
                continue;
            if (!channels.TryGetValue(record.GetSonarType(), out List<DepthSample> samples))
                channels[record.GetSonarType()] = samples = new List<DepthSample>();
            var sample = new DepthSample(0L) { Latitude = record.GetLatitude(), Longitude = record.GetLongitude() };
            sample.SetDepth(record.GetDepth() * 100d);
            sample.SetOrder(record.GetChannel());
            samples.Add(sample);
        }

        var items = new List<TrackFileItem>();
        if (channels.Count == 0)
            return items;
        List<DepthSample> points = channels.Values.First();
        int first = points[0].GetOrder();
        foreach (DepthSample point in points)
            point.SetOrder(point.GetOrder() - first);
        DateTimeOffset start = DateTimeOffset.Now;
        var track = new GPSDepthTrack(points, start, SettingsStore.GetTimeZone(), null, new SounderSettingsSnapshot(profile), null, 0L) { Name = name, OriginalFilename = path };
        items.Add(new GpsDepthTrackItem(name, name, path, points.Count, start, track, profile, true));
        return items;
    }
}

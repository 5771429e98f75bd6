using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core;
using LorroZo.Models;

/// <summary>
/// Reads a sounder's own log (the reader its extension picks, see SonarReaderFactory) into one
/// depth track: the valid records of the first sonar type in type order, each a sample at the
/// record's position, its depth in centimetres, its order the milliseconds from the first record
/// (a record's channel holds its time in milliseconds). The track starts at the time in the log's
/// header (ReadTimestamp), or now where the header holds none, unless the caller sets the start.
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
        DateTimeOffset start = ReadTimestamp(path);
        if (start == DateTimeOffset.MinValue)
            start = DateTimeOffset.Now;
        var track = new GPSDepthTrack(points, start, SettingsStore.GetTimeZone(), null, new SounderSettingsSnapshot(profile), null, 0L) { Name = name, OriginalFilename = path };
        items.Add(new GpsDepthTrackItem(name, name, path, points.Count, start, track, profile, true));
        return items;
    }

    public static DateTimeOffset ReadTimestamp(string path)
    {
        using (var fs = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            // Only type 2 files carry a timestamp; any other type yields MinValue.
            if (fs.ReadInt16() != 2)
                return DateTimeOffset.MinValue;
            // Together with the 2-byte type field, this places the Unix seconds value at byte
            // offset 68.
            fs.ReadBytes(66);
            // Read as signed seconds since 1970 UTC, so a negative value gives a time before 1970
            // and is rejected below.
            var time = DateTimeOffset.FromUnixTimeSeconds(fs.ReadInt32());

            // stupid, but there seem to be bad times in some files
            // 01-01-2012 to 10 days from current time
            return time > new DateTimeOffset(new DateTime(2012, 1, 1)) && time < DateTimeOffset.Now + new TimeSpan(10, 0, 0, 0)
                ? time
                : DateTimeOffset.MinValue;
        }
    }
}

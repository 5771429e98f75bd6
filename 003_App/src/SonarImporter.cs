/*
 * Reads a sonar log into a GPSDepthTrack that combines depth samples, readings as Headings, and
 * the file's sonar files. ReadProfiles wraps that track as a single track file item. Any exception
 * during loading gives null, and ReadProfiles then returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Models;

public sealed class SonarImporter : ISounderProfileReader
{
    public SonarImporter()
    {
    }
    public GPSDepthTrack LoadDepthTrack(string path, GPSSounderProfile profile)
    {
        GPSDepthTrack v;
        try
        {
            SonarFileReader2 track = new SonarFileReader2(path, false);
            SonarFileReader2.ChannelEntry channel;
            TrackInfo trackInfo = track.ReadTrackInfo();
            // Only the first channel in channel order is imported.
            List<SonarFileReader2.ChannelEntry> channelList = track.GetChannels().OrderBy(id => id.Channel).ToList();
            // A file with no channels gives null rather than an empty track.
            if (channelList.Count == 0)
            {
                return null;
            }
            channel = channelList[0];

            List<DepthSample> points = track.ReadDepthSamples(channel.Index);
            List<Tuple<int, float>> headings = track.ReadReadings(channel.Index);
            SonarSequenceBuilder.BuildSequence(points, path, channel.Channel);
            string name, trackName;
            // name is the path with its extension dropped, and trackName drops one more. So
            // dir/trip.a.x gives name dir/trip.a and trackName trip.
            name = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path));
            trackName = System.IO.Path.GetFileNameWithoutExtension(name);
            v = new GPSDepthTrack(points, trackInfo.StartTime, SettingsStore.GetTimeZone(), track.ReadSonarFiles(), new SounderSettingsSnapshot(profile), BottomTypeClassifier.GetReportedBottomTypes(), 0L) { Name = trackName, OriginalFilename = name, Headings = headings };
        }
        catch (Exception)
        {
            return null;
        }
        return v;
    }
    public List<TrackFileItem> ReadProfiles(string a, string d, GPSSounderProfile e)
    {
        GPSDepthTrack track = LoadDepthTrack(a, e);
        List<TrackFileItem> pf = new List<TrackFileItem>();
        if (track != null)
        {
            // The file name without its extension fills both name arguments, and the point count
            // comes from the loaded track.
            pf.Add(new GpsDepthTrackItem(System.IO.Path.GetFileNameWithoutExtension(a), System.IO.Path.GetFileNameWithoutExtension(a), a, track.Track_points.Count, track.StartTime, track, e, true));
        }
        return pf;
    }
}

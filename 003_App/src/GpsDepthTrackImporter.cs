/*
 * Reads one depth track from the given file through the format reader, using the profile's
 * trackpoint spacing and name setting, and returns it as a single list item named after the file
 * without its extension.
 */
using LorroZo.Models;
using System.Collections.Generic;
using System.IO;

internal sealed class GpsDepthTrackImporter : ISounderProfileReader
{
    public List<TrackFileItem> ReadProfiles(string fileName, string folder, GPSSounderProfile profile)
    {
        List<TrackFileItem> items = new List<TrackFileItem>();
        GPSDepthTrack track = HumminbirdFormat.ReadDepthTrack(fileName, profile.TrackpointTimeSpacing, profile.UnicodeNamesForHB);
        items.Add(new GpsDepthTrackItem(Path.GetFileNameWithoutExtension(fileName), Path.GetFileNameWithoutExtension(fileName), fileName, track.Track_points.Count, track.StartTime, track, profile, false));
        return items;
    }
}

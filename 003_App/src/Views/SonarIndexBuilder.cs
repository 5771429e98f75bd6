using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Gives the sonar index of one channel of a track when the workspace holds none for it: the
    /// entries the track was imported with, pointed at the channel's current file.
    /// </summary>
    public sealed class SonarIndexBuilder
    {
        /// <summary>
        /// Empty when the track carries no entries for the channel.
        /// </summary>
        public List<SonarFileIndexEntry> GetSonarFileIndexEntriesFromBG(GPSDepthTrack track, string filename, int type, TrackInterpolator geometry)
        {
            List<SonarFileIndexEntry> entries;
            if (track.SonarIndexEntries == null || !track.SonarIndexEntries.TryGetValue(type, out entries))
            {
                return new List<SonarFileIndexEntry>();
            }
            foreach (var entry in entries)
            {
                entry.file_name = filename;
            }
            return entries.ToList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Views;

namespace App.Commands
{
    public sealed class DepthTrackRule : ExportOperation
    {
        private readonly string name;
        private readonly List<GPSDepthTrack> tracks;

        public DepthTrackRule(string name, IEnumerable<GPSDepthTrack> tracks)
        {
            // A null sequence leaves the list null; otherwise the tracks are copied once here, so
            // later changes to the source are not seen.
            this.tracks = tracks?.ToList();
            this.name = name;
        }

        public override string FormatDescription => StringTable.Lookup(-543158385);

        /// <summary>
        /// The tracks are written only when a file was chosen; a cancelled dialog gives false.
        /// </summary>
        public override bool TryExport() =>
            TryGetSavePath(StringTable.Lookup(-543157432), StringTable.Lookup(-543157454), out var path, name + StringTable.Lookup(-543074964)) && AtlasWriter.WriteTracks(tracks, path);
    }
}

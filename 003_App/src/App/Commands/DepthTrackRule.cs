using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using Views;

namespace App.Commands
{
    public sealed class DepthTrackRule : ExportOperation
    {
        private readonly string pxr;
        private readonly List<GPSDepthTrack> pxs;

        public DepthTrackRule(string a, IEnumerable<GPSDepthTrack> d)
        {
            // A null sequence leaves the list null; otherwise the tracks are copied once here, so
            // later changes to the source are not seen.
            pxs = d?.ToList();
            pxr = a;
        }

        public override string FormatDescription => StringTable.Lookup(-543158385);

        /// <summary>
        /// The tracks are written only when a file was chosen; a cancelled dialog gives false.
        /// </summary>
        public override bool TryExport() =>
            TryGetSavePath(StringTable.Lookup(-543157432), StringTable.Lookup(-543157454), out var a, pxr + StringTable.Lookup(-543074964)) && AtlasWriter.WriteTracks(pxs, a);
    }
}

/*
 * Exports waypoints or GPS depth tracks to a USR file through LowranceExporter, using the version
 * and the symbol setting from USRExportOptions. Each constructor fills one of the two lists and
 * leaves the other null, and TryExport writes whichever list is non-empty.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;

namespace Views
{
    #region USR

    public sealed class UsrExportViewModel : ExportOperation
    {
        private readonly List<Waypoint> _waypoints;
        private readonly List<GPSDepthTrack> _tracks;
        private readonly USRExportOptions _options;

        public UsrExportViewModel(IEnumerable<Waypoint> waypoints, USRExportOptions options)
        {
            _options = options;
            _waypoints = waypoints?.ToList();
        }

        public UsrExportViewModel(IEnumerable<GPSDepthTrack> tracks, USRExportOptions options)
        {
            _options = options;
            _tracks = tracks?.ToList();
        }

        public override string FormatDescription => StringTable.Lookup(303861893);

        public USRExportOptions Options => _options;

        public override bool TryExport()
        {
            // Waypoints take precedence when both lists are set; the exporter receives an empty
            // list for the other kind.
            if (_waypoints != null && _waypoints.Count > 0)
            {
                // The suggested file name is the first item's name plus a looked-up suffix; if no
                // save path is obtained, false is returned and nothing is written.
                if (!TryGetSavePath(StringTable.Lookup(303861928), StringTable.Lookup(303862085),
                        out var fileName, _waypoints.ElementAt(0).Name + StringTable.Lookup(303955063)))
                {
                    return false;
                }

                new LowranceExporter(fileName, (int) Options.USRVersion, Options.UseOriginalWaypointSymbols).Export(_waypoints, new List<GPSDepthTrack>());
            }
            else if (_tracks != null && _tracks.Count > 0)
            {
                if (!TryGetSavePath(StringTable.Lookup(303862027), StringTable.Lookup(303862085),
                        out var fileName, _tracks.ElementAt(0).Name + StringTable.Lookup(303955063)))
                {
                    return false;
                }

                var usrWriter = new LowranceExporter(fileName, (int) Options.USRVersion, Options.UseOriginalWaypointSymbols);
                usrWriter.Export(new List<Waypoint>(), _tracks);
            }

            // Also reached when both lists are null or empty: nothing is written, yet true is
            // returned, so ExportDialogViewModel.ApplyChanges goes on to store its options.
            return true;
        }
    }

    #endregion USR
}

/*
 * Exports one kind of source (vector map layers, GPS depth tracks or waypoints) in the Hypack
 * format. Each public constructor captures one source together with shared options. TryExport asks
 * the user for a folder, then passes that source and the matching option flags to a
 * HumminbirdFormat writer.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.ViewModels.ProjectLayers;

namespace Views
{
    public sealed class FormattedHypackBinaryFileExport : ExportOperation
    {
        private readonly string _path;
        private readonly IEnumerable<VectorLayerBase> _layers;
        private readonly IEnumerable<GPSDepthTrack> _tracks;
        private readonly IEnumerable<Waypoint> _waypoints;
        private readonly HBExportOptions _options;
        private readonly bool _tracksEnable;

        /// <summary>
        /// Shared by the public constructors, each of which then fills exactly one of the three
        /// sources and leaves the other two null; TryExport's null checks rely on this.
        /// </summary>
        private FormattedHypackBinaryFileExport(string path, HBExportOptions options)
        {
            _path = path;
            _options = options;
        }

        public FormattedHypackBinaryFileExport(string path, IEnumerable<MapLayerViewModelBase> layers, HBExportOptions options) : this(path, options)
        {
            // Keeps only vector layer view models and unwraps their MapLayer. The query is
            // deferred, so it runs against the source sequence when the export happens, not here.
            _layers = layers.Where(s => s is VectorMapLayerViewModel).Select(s => s.MapLayer).Cast<VectorLayerBase>();
        }

        public FormattedHypackBinaryFileExport(string path, IEnumerable<GPSDepthTrack> tracks, HBExportOptions options) : this(path, options)
        {
            _tracks = tracks;
            // Only this constructor sets the flag, so ExportingTracks is true exactly for track
            // exports.
            _tracksEnable = true;
        }

        public FormattedHypackBinaryFileExport(string path, IEnumerable<Waypoint> wps, HBExportOptions options) : this(path, options)
        {
            _waypoints = wps;
        }

        public override string FormatDescription
        {
            get
            {
                return "Hypack File";
            }
        }

        public HBExportOptions Options
        {
            get
            {
                return _options;
            }
        }

        public bool ExportingTracks
        {
            get
            {
                return _tracksEnable;
            }
        }

        /// <summary>
        /// The checks follow the order layers, tracks, waypoints, and only one set is ever
        /// non-null. A cancelled folder choice writes nothing and returns false; otherwise the
        /// method returns true whatever the write methods report.
        /// </summary>
        public override bool TryExport()
        {
            if (!ShowSaveDialog("ExportGroup", out string dir))
                return false;
            if (_layers != null)
                ExportLayers(dir);
            else if (_tracks != null)
                ExportTracks(dir);
            else if (_waypoints != null)
                ExportWaypoints(dir);
            return true;
        }

        private bool ExportWaypoints(string dir)
        {
            // The fixed file name is appended to dir with no separator, so dir must already end
            // with one for the file to land inside the chosen folder.
            HumminbirdFormat.WriteWaypoints(dir + @"HYPACK_WPTFILE.HWP", _waypoints, Options.OriginalWaypointSymbols, Options.UnicodeNames);
            return true;
        }

        private bool ExportTracks(string dir)
        {
            return HumminbirdFormat.ExportTracks(dir, _tracks, Options.SegmentedTracks, Options.UnicodeNames, Options.TideAdjustDepths);
        }

        private bool ExportLayers(string dir)
        {
            return HumminbirdFormat.ExportMapLayers(dir, _layers, Options.UnicodeNames);
        }
    }
}

/*
 * Writes waypoints, GPS depth tracks or vector map layers to hydrographic batch output through
 * HbFileWriter. The shared private constructor stores the name and options, and each public
 * constructor sets just one source sequence. ExportData tests these sequences in the order layers,
 * tracks, waypoints. The sequences are kept as given rather than copied, so they are enumerated
 * only when the writer runs.
 */
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;
using System.Collections.Generic;
using System.Linq;

namespace App.Commands
{
    /// <summary>
    /// Exports waypoints, tracks or vector layers to a hydrographic batch file
    /// </summary>
    public sealed class HbExportTask : RuleBase
    {
        private readonly string _fileName;
        private readonly IEnumerable<Waypoint> _waypoints;
        private readonly IEnumerable<GPSDepthTrack> _gpsDepthTracks;
        private readonly IEnumerable<GpsMapLayer> _layers;
        private readonly HBExportOptions _options;
        private readonly bool _isTrackExport;

        private HbExportTask(string fileName, HBExportOptions options)
        {
            _fileName = fileName;
            _options = options;
        }

        public HbExportTask(string fileName, IEnumerable<ContextViewModel> layers,
            HBExportOptions options) : this(fileName, options)
        {
            // Keeps only VectorMapLayerViewModel entries and casts their MapLayer to GpsMapLayer.
            // The query is deferred, so the filtering and the cast run at export time. A null
            // layers argument throws here from Where.
            _layers = layers.Where(layer => layer is VectorMapLayerViewModel).Select(layer => layer.MapLayer).Cast<GpsMapLayer>();
        }

        public HbExportTask(string fileName, IEnumerable<GPSDepthTrack> gpsDepthTracks,
            HBExportOptions options) : this(fileName, options)
        {
            _gpsDepthTracks = gpsDepthTracks;
            _isTrackExport = true;
        }

        public HbExportTask(string fileName, IEnumerable<Waypoint> waypoints, HBExportOptions options)
            : this(fileName, options)
        {
            _waypoints = waypoints;
        }

        public override string FormatDescription => "Hydrographic Batch";

        public HBExportOptions Options => _options;

        public bool ExportingTracks => _isTrackExport;

        /// <inheritdoc />
        public override bool ExportData()
        {
            // Nothing is exported when the save dialog returns no path.
            GetSaveLocationFile("HB export file", out string _exportFile);
            if (string.IsNullOrEmpty(_exportFile))
            {
                return false;
            }

            if (_layers != null)
            {
                ExportLayers(_exportFile);
            }
            else if (_gpsDepthTracks != null)
            {
                ExportTracks(_exportFile);
            }
            else if (_waypoints != null)
            {
                ExportWaypoints(_exportFile);
            }

            // The results returned by the helper methods are not passed on; any chosen path yields
            // true.
            return true;
        }


        private bool ExportWaypoints(string fullName)
        {
            // Only this path appends ".csv" to the chosen name, so "survey" becomes "survey.csv";
            // tracks and layers use the path exactly as chosen.
            HbFileWriter.ExportToHydrographicBatch(fullName + ".csv", _waypoints, Options.OriginalWaypointSymbols,
                Options.UnicodeNames);

            return true;
        }

        private bool ExportTracks(string fullname)
        {
            // Segmenting, Unicode naming and tide adjustment all come from the options passed at
            // construction.
            return HbFileWriter.ExportToHydrographicBatch(fullname, _gpsDepthTracks, Options.SegmentedTracks,
                Options.UnicodeNames, Options.TideAdjustDepths);
        }

        private bool ExportLayers(string fullname)
        {
            return HbFileWriter.ExportToHydrographicBatch(fullname, _layers, Options.UnicodeNames);
        }
    }
}

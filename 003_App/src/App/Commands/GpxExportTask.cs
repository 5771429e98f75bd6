/*
 * Writes one kind of data (GPS depth tracks, waypoints, or GPS map layers taken from context view
 * models) to a .gpx file through GpxFileWriter. Each public constructor fills only its own
 * collection through the shared private constructor. ExportData picks the writer overload by
 * checking which collection is non-null. Tracks and waypoints are copied into lists when the task
 * is built, so later changes to the caller's sequences are not exported.
 */
using LorroZo.FileHandling;
using LorroZo.Models;
using System.Collections.Generic;
using System.Linq;

namespace App.Commands
{
    /// <summary>
    /// Exports waypoints, tracks or map layers to a GPS exchange file
    /// </summary>
    public sealed class GpxExportTask : RuleBase
    {

        private readonly string _fileName;
        private readonly List<GPSDepthTrack> _gpsDepthTracks;
        private readonly List<Waypoint> _waypoints;
        private readonly List<GpsMapLayer> _layers;
        /// <summary>
        /// Set only by the track constructor; the other constructors leave it false.
        /// </summary>
        private readonly bool _isTrackExport;
        private readonly GPXExportOptions _options;

        private GpxExportTask(string fileName, GPXExportOptions options)
        {
            _fileName = fileName;
            _options = options;
        }

        public GpxExportTask(string fileName, IEnumerable<GPSDepthTrack> gpsDepthTracks, GPXExportOptions options
        ) : this(fileName, options)
        {
            // A null sequence leaves the field null, so ExportData calls no writer for it.
            _gpsDepthTracks = gpsDepthTracks?.ToList();
            _isTrackExport = true;
        }

        public GpxExportTask(string fileName, IEnumerable<Waypoint> waypoints, GPXExportOptions options)
            : this(fileName, options)
        {
            _waypoints = waypoints?.ToList();
        }

        public GpxExportTask(string fileName, IEnumerable<ContextViewModel> layers, GPXExportOptions options)
            : this(fileName, options)
        {
            if (layers != null)
            {
                _layers = new List<GpsMapLayer>();
                // Entries whose MapLayer is not a GpsMapLayer are skipped; if none match, the list
                // is empty but non-null, so WriteData is still called with no layers.
                foreach (var layer in layers.Where(l => l.MapLayer is GpsMapLayer))
                {
                    _layers.Add((GpsMapLayer)layer.MapLayer);
                }
            }
        }

        public override string FormatDescription => "GPS Exchange Format";

        public bool IsTrackExport => _isTrackExport;

        public GPXExportOptions Options
        {
            get { return _options; }
        }

        /// <inheritdoc />
        public override bool ExportData()
        {

            // Suggests fileName plus .gpx, so "route" becomes "route.gpx"; when this call returns
            // false nothing is written and false is returned.
            if (GetSaveLocationFile("GPS Exchange Format", GPXFileFilter, out string _exportFile, _fileName + ".gpx"))
            {
                if (_layers != null)
                {
                    GpxFileWriter.WriteData(_exportFile, _layers, Options.GPXFormat);
                }
                else if (_gpsDepthTracks != null)
                {
                    GpxFileWriter.WriteData(_exportFile, _gpsDepthTracks, Options.TideAdjustDepths, Options.GPXFormat,
                        Options.SegmentedTracks);
                }
                else if (_waypoints != null)
                {
                    GpxFileWriter.WriteData(_exportFile, _waypoints, Options.GPXFormat, Options.OriginalWaypointSymbols);
                }

                // True is returned once a location is chosen, even if every collection was null
                // and no writer ran.
                return true;
            }

            return false;
        }
    }
}

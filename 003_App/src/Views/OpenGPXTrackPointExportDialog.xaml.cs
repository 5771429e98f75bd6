/*
 * Collects tracks, waypoints or vector map layers for a GPX export and writes them once the user
 * picks a save path. Each public constructor goes through the private one to store the path and
 * options, then fills one of the three collections. TryExport asks for a file and passes the
 * filled collection to the matching GpxWriter method with the relevant options.
 */
#nullable enable annotations

using System.Collections.Generic;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Models;

namespace Views
{
    public sealed class GpxExportAction : ExportOperation
    {
        readonly string _gpxFilepath;
        readonly List<GPSDepthTrack>? _gpsTrackList;
        readonly List<Waypoint>? _gpsWaypoints;
        readonly List<VectorLayerBase>? _gpxLayers;
        readonly bool _isTrackExport;
        readonly GPXExportOptions _options;

        GpxExportAction(string gpxFilepath, GPXExportOptions options)
        {
            _gpxFilepath = gpxFilepath;
            _options = options;
        }

        public GpxExportAction(string gpxFilepath, IEnumerable<GPSDepthTrack>? tracks, GPXExportOptions options) : this(gpxFilepath, options)
        {
            _gpsTrackList = tracks != null ? tracks.ToList() : null;
            // This flag is set even when tracks is null, so IsTrackExport shows which constructor
            // was used, not whether any tracks exist.
            _isTrackExport = true;
        }
        public GpxExportAction(string gpxFilepath, IEnumerable<Waypoint>? waypoints, GPXExportOptions options) : this(gpxFilepath, options)
        {
            _gpsWaypoints = waypoints != null ? waypoints.ToList() : null;
        }
        public GpxExportAction(string gpxFilepath, IEnumerable<MapLayerViewModelBase>? layers, GPXExportOptions options) : this(gpxFilepath, options)
        {
            // A null layers argument leaves _gpxLayers null, so TryExport then writes nothing.
            if (layers == null)
                return; 
            _gpxLayers = new List<VectorLayerBase>();
            // Keeps only layers whose MapLayer is a VectorLayerBase; layers of any other type are
            // left out of the export.
            foreach (var gpx in layers.Where(mapDoc => mapDoc.MapLayer is VectorLayerBase))
                _gpxLayers.Add((VectorLayerBase) gpx.MapLayer);
        }

        public override string FormatDescription => "GPX Exporter For Waypoints, Tracks, and Boundaries";

        public bool IsTrackExport => _isTrackExport;
        public GPXExportOptions Options => _options;

        public override bool TryExport()
        {
            // The suggested file name is the stored path plus ".gpx", so "route" becomes
            // "route.gpx".
            var result = ExportOperation.TryGetSavePath("Save GPX File", "GPX File Export (*.gpx)|*.gpx", out string filePath, _gpxFilepath + ".gpx");
            // Returns false when no path was chosen, and nothing is written.
            if (!result)
                return false;
            // Checks layers first, then tracks, then waypoints, and writes at most one of them;
            // true is returned even when all three are null.
            if (_gpxLayers != null)
                GpxWriter.SaveLayersAsGPX(filePath, _gpxLayers, Options.GPXFormat);
            else if (_gpsTrackList != null)
                GpxWriter.SaveTracksAsGPX(filePath, _gpsTrackList, Options.TideAdjustDepths, Options.GPXFormat, Options.SegmentedTracks);
            else if (_gpsWaypoints != null)
                GpxWriter.SaveWaypointsAsGPX(filePath, _gpsWaypoints, Options.GPXFormat, Options.OriginalWaypointSymbols);
            return true;
        }
    }

}

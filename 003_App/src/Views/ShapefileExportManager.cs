using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;
using LorroZo;
using LorroZo.FileHandling;
using LorroZo.FileHandling.Shapefile;
using LorroZo.Models;

namespace Views
{
    /// <summary>
    /// Writes waypoints, or the soundings of tracks, to a shapefile. Waypoints and the soundings of
    /// a point export get a feature each with Depth (in the chosen units and sign), Name and, when
    /// asked for, Time and the three hardness values; a line or multipoint export writes one
    /// feature a track, with its name.
    /// </summary>
    public sealed class ShapefileExportManager : ShapefileWriter
    {
        private readonly IEnumerable<Waypoint> _waypoints;
        private readonly IEnumerable<GPSDepthTrack> _tracks;
        private readonly ShapefileExportOptions _options;

        public ShapefileExportManager(IEnumerable<Waypoint> waypoints, ShapefileExportOptions options, ProjectionInfo projection)
            : base(Describe(FeatureType.Point), projection)
        {
            _waypoints = waypoints;
            _options = options;
            AddColumns(false);
        }

        public ShapefileExportManager(IEnumerable<GPSDepthTrack> tracks, ShapefileExportOptions options, ProjectionInfo projection)
            : base(Describe(options.ShapefileType.ToFeatureType()), projection)
        {
            _tracks = tracks;
            _options = options;
            AddColumns(options.ShapefileType == eShapefileType.Point);
        }

        /// <summary>
        /// Writes the shapefile named by the base name (folder and name, without extension).
        /// </summary>
        public void WriteToShapefile(string baseName)
        {
            WriteFile(baseName + ".shp");
        }

        public override void WriteFile(string fileName)
        {
            if (_waypoints != null)
            {
                foreach (Waypoint waypoint in _waypoints)
                {
                    TimeZoneInfo zone = waypoint.WaypointCollection?.TimeZone ?? TimeZoneInfo.Utc;
                    AddPoint(waypoint.Latitude, waypoint.Longitude, waypoint.Name, waypoint.Depth_cm, waypoint.Time, zone, null);
                }
            }
            else
            {
                foreach (GPSDepthTrack track in _tracks)
                {
                    if (_options.ShapefileType == eShapefileType.Point)
                    {
                        foreach (DepthSample sample in track)
                        {
                            double depth = _options.TideAdjustDepths ? sample.GetAdjustedDepth() : sample.GetDepth();
                            AddPoint(sample.Latitude, sample.Longitude, track.Name, depth, track.StartTime + TimeSpan.FromMilliseconds(sample.GetOrder()), track.TimeZone, sample);
                        }
                        continue;
                    }
                    List<Coordinate> coordinates = track.Select(s => new Coordinate(s.Longitude, s.Latitude)).ToList();
                    IBasicGeometry geometry = _options.ShapefileType == eShapefileType.PolyLine ? new LineString(coordinates) : (IBasicGeometry)new MultiPoint(coordinates);
                    Features.AddFeature(geometry).DataRow["Name"] = track.Name;
                }
            }
            Features.SaveAs(fileName, true);
        }

        private static FeatureSetDescriptor Describe(FeatureType type)
        {
            FeatureSetDescriptor descriptor = new FeatureSetDescriptor();
            descriptor.SetFeatureType(type);
            descriptor.SetFeatures(new List<LayerDataImporter>());
            return descriptor;
        }

        private void AddColumns(bool soundings)
        {
            DataColumnCollection columns = Features.DataTable.Columns;
            columns.Add("Name", typeof(string));
            if (_waypoints == null && !soundings)
            {
                return;
            }
            columns.Add("Depth", typeof(double));
            if (soundings && _options.ExportHardness)
            {
                columns.Add("E1", typeof(double));
                columns.Add("E2", typeof(double));
                columns.Add("PeakSV", typeof(double));
            }
            if (_options.ExportTime)
            {
                columns.Add("Time", typeof(string));
            }
        }

        private void AddPoint(double latitude, double longitude, string name, double depthCm, DateTimeOffset time, TimeZoneInfo zone, DepthSample sample)
        {
            DataRow row = Features.AddFeature(new DotSpatial.Topology.Point(new Coordinate(longitude, latitude))).DataRow;
            double depth = DepthUnitConverter.FormatDepthValue(depthCm, _options.DepthUnits);
            row["Name"] = name;
            row["Depth"] = _options.DepthValues == ShapefileExportOptions.eDepthValues.Negative ? -depth : depth;
            if (sample != null && _options.ExportHardness)
            {
                row["E1"] = (double)sample.GetStoredHardness(eBottomType.E1);
                row["E2"] = (double)sample.GetStoredHardness(eBottomType.E2);
                row["PeakSV"] = (double)sample.GetStoredHardness(eBottomType.PeakSV);
            }
            if (_options.ExportTime)
            {
                DateTime shown = _options.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeFromUtc(time.UtcDateTime, zone) : time.UtcDateTime;
                row["Time"] = shown.ToString("s", CultureInfo.InvariantCulture);
            }
        }
    }
}

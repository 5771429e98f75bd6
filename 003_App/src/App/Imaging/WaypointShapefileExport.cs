/*
 * Exports a sequence of waypoints to a shapefile at a path the user picks through the base class's
 * save prompt. The waypoints and options are stored by the constructor and passed to a
 * ShapefileWriter when TryExport runs. TryExport returns false when the prompt yields no path, and
 * true after the writer's export call.
 */
using System.Collections.Generic;
using System.IO;
using LorroZo.FileHandling;
using LorroZo.Models;

namespace App.Imaging
{
    /// <summary>
    /// Export for Waypoint shapefile using LINQ IEnumerable source.
    /// </summary>
    public sealed class WaypointShapefileExport : ExportOperation
    {
        private readonly ShapefileExportOptions _options;
        private readonly IEnumerable<Waypoint> _waypoints;
        private readonly string _filter;

        public WaypointShapefileExport(string filter, IEnumerable<Waypoint> waypoints, ShapefileExportOptions options)
        {
            _options = options;
            _waypoints = waypoints;
            _filter = filter;
        }
        public ShapefileExportOptions Options => _options;

        public override bool TryExport()
        {
            if (!TryPromptSavePath("Shapefiles (*.shp)|*.shp", "shp", out var path, _filter)) return false;
            
            // Strips the extension so the writer gets a base path; a chosen points.shp becomes
            // points in the same folder.
            var baseName = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
            var comp = new ShapefileWriter(_waypoints, Options, null);
            comp.Export(baseName);
            return true;
        }

        public override string FormatDescription => "Shapefiles (*.shp)";
    }
}

using System.Collections.Generic;
using System.Linq;

using LorroZo.FileHandling;
using LorroZo.Models;

using System.IO;
using System.Windows;


namespace Views
{
    /// <summary>
    /// This command creates and saves a shapefile of the chosen waypoints
    /// </summary>
    public sealed class ShapefileExportViewModel : ExportOperation
    {
        #region Members

        private readonly ShapefileExportOptions _options;
        private readonly IEnumerable<Waypoint> _waypoints;

        private readonly string _message;
        #endregion
        #region Constructor(s)

        /// <summary>
        /// Creates the export for the given file name, waypoints and options.
        /// </summary>
        public ShapefileExportViewModel(string path, IEnumerable<Waypoint> wpts, ShapefileExportOptions options)
        {
            _options = options;
            _waypoints = wpts;
            _message = path;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Returns export options as set by user
        /// </summary>
        public ShapefileExportOptions Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Returns dialog name of file for notification
        /// </summary>
        public override string FormatDescription
        {
            get { return "Shapefiles"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks for the target file and writes the shapefile.
        /// </summary>
        public override bool TryExport()
        {
            string filename;
            // Here the given name is offered without any extension added, unlike the text export.
            if (TryGetSavePath(StringTable.Lookup(303861784), StringTable.Lookup(303861817), out filename, _message))
            {
                // Strips the extension chosen in the dialog, so the exporter receives a directory
                // plus base name and adds its own file extensions.
                string path = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));

                var exporter = new ShapefileExportManager(_waypoints, Options, null);
                exporter.WriteToShapefile(path);
                // Returns true once writing is called, without a result from the exporter; a
                // failure there surfaces only as an exception.
                return true;
            }

            return false;
        }

        #endregion


    }
}

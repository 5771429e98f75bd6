using System.Collections.Generic;
using System.Linq;

namespace Views
{
    /// <summary>
    /// Export of map layers to a file.
    /// </summary>
    public sealed class KmlExportViewModel : ExportOperation
    {
        #region Members

        private readonly string _message;
        private readonly List<MapLayerViewModelBase> _list;
        #endregion
        #region Constructor(s)

        /// <summary>
        /// Creates the export for the given file name and layers.
        /// </summary>
        public KmlExportViewModel(string path, IEnumerable<MapLayerViewModelBase> list)
        {
            // A null layer list is kept as null, not turned into an empty list; other sequences
            // are copied at construction.
            _list = list != null ? list.ToList() : null;
            _message = path;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Returns dialog name of file for notification
        /// </summary>
        public override string FormatDescription
        {
            get { return "KML files"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks for the target file and writes the layers to it.
        /// </summary>
        public override bool TryExport()
        {
            string filename;
            // The suggested file name is the given name plus ".kml"; the writer runs only if the
            // user confirms a file, and its result becomes the return value.
            return TryGetSavePath(StringTable.Lookup(303861686), StringTable.Lookup(303860824), out filename, _message + ".kml")
                && AtlasWriter.WriteToFile(_list, _message, filename);
        }

        #endregion
    }
}

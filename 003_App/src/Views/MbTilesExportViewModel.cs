using System.Collections.Generic;

namespace Views
{
    /// <summary>
    /// The MBTiles format of the map-layer export: the layers rendered into a SQLite tile database
    /// by PetrelKmlExportWindow's tile export, at a path chosen as an .mbtiles file.
    /// </summary>
    public sealed class MbTilesExportViewModel : ExportOperation
    {
        private readonly string _fileName;
        private readonly PetrelKmlExportWindow _tileExport;

        public MbTilesExportViewModel(string fileName, IEnumerable<MapLayerViewModelBase> layers)
        {
            _fileName = fileName;
            _tileExport = new PetrelKmlExportWindow(fileName, layers);
        }

        public override string FormatDescription => "MBTiles (SQLite tile database)";

        /// <summary>
        /// False when the dialog is cancelled; the tiles are written in the background.
        /// </summary>
        public override bool TryExport()
        {
            if (!TryGetSavePath("Export MBTiles", "MBTiles (*.mbtiles)|*.mbtiles", out string path, _fileName + ".mbtiles"))
                return false;
            _tileExport.SaveImageAsync(path);
            return true;
        }
    }
}

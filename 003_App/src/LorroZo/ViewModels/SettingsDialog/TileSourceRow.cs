/*
 * Wraps one BruTile tile source as a table row whose DisplayName-labelled properties show the
 * layer name, tile matrix, SRS, format and abstract, read from the source and its schema.
 */
using System.ComponentModel;
using BruTile;
using BruTile.Wmts;

namespace LorroZo.ViewModels.SettingsDialog
{
    public class TileSourceRow
    {
        private readonly ITileSource _tileSource;
       
        public TileSourceRow(ITileSource tileSource)
        {
            _tileSource = tileSource;
        }

        [DisplayName("Layer")]
        public string LayerName => _tileSource?.Name;

        [DisplayName("Tile Matrix")]
        public string TileMatrix => _tileSource?.Schema?.Name;

        [DisplayName("SRS")]
        public string SRS => _tileSource?.Schema.Srs;

        [DisplayName("Format")]
        public string Format => _tileSource?.Schema.Format;

        /// <summary>
        /// The direct cast expects the schema to be a WmtsTileSchema; a null source yields null.
        /// </summary>
        [DisplayName("Abstract")]
        public string Abstract => ((WmtsTileSchema)_tileSource?.Schema)?.Abstract;

        public ITileSource TileSource => _tileSource;
    }
}

using System.IO;
using System.Windows.Input;
using LorroZo.Core.Geo.Geometry;
using Microsoft.Win32;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The export dialog of a mosaic region: an image, a map overlay, a resampled grid image, or
    /// chart tiles made by the chart compiler. Export asks for the target and starts the export on
    /// the mosaic.
    /// </summary>
    public sealed class RegionExporter : ViewModelBase
    {
        public enum ExportKind { Image, Overlay, Resampled, Tiles }

        private readonly SidescanMosaicViewModel _mosaic;
        private readonly GeographicExtent _region;

        public RegionExporter(SidescanMosaicViewModel mosaic, GeographicExtent region)
        {
            _mosaic = mosaic;
            _region = region;
        }

        public ExportKind Kind { get; set; } = ExportKind.Image;

        /// <summary>
        /// Pixels a metre of the exported image.
        /// </summary>
        public double Resolution { get; set; } = 8;

        /// <summary>
        /// Metres a cell of the resampled image.
        /// </summary>
        public double CellSize { get; set; } = 0.5;

        public bool ExportCurrentViewSettings { get; set; } = true;

        public bool HandleDateRange { get; set; }

        public bool Compress { get; set; }

        public bool OpenWhenDone { get; set; }

        public ICommand Export => new RelayCommand(_ => OnExport());

        private void OnExport()
        {
            var file = new SaveFileDialog
            {
                Filter = Kind == ExportKind.Overlay ? "KML (*.kml)|*.kml" : "PNG (*.png)|*.png|TIFF (*.tif)|*.tif"
            };
            if (file.ShowDialog() != true)
            {
                return;
            }
            switch (Kind)
            {
                case ExportKind.Image:
                    _mosaic.ExportImage(file.FileName, Resolution, _region, ExportCurrentViewSettings, HandleDateRange, Compress);
                    break;
                case ExportKind.Overlay:
                    _mosaic.ExportRegion(file.FileName, _region, OpenWhenDone, Compress);
                    break;
                case ExportKind.Tiles:
                    // The tiles go into the folder of the chosen file.
                    _mosaic.ProcessGridExportCommand(Path.GetDirectoryName(file.FileName), _region, Compress);
                    break;
                default:
                    _mosaic.ExportResampled(file.FileName, CellSize, _region, Compress);
                    break;
            }
            DialogResult = true;
        }
    }
}

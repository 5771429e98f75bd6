using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using System.IO;
using System.Windows.Media;

namespace Views
{
    public sealed class PetrelKmlExportWindow : ExportOperation
    {
        private readonly IEnumerable<MapLayerViewModelBase> _extents;
        private readonly string _fileName;
        private readonly GeographicExtent _exportExtent;

        public PetrelKmlExportWindow(string fileName, IEnumerable<MapLayerViewModelBase> geometry)
        {

            _extents = geometry;
            _fileName = fileName;
            _exportExtent = CalculateExportExtent();
        }

        public override string FormatDescription => "KMZ (Keyhole Markup Language)";

        private GeographicExtent CalculateExportExtent()
        {
            return new CompositeGeographicExtent((IEnumerable<IGeographicExtentProvider>)_extents).Extent;
        }

        public async void SaveImageAsync(string kmzFileName)
        {
            var busyId = BusyScope.Begin(StringTable.Lookup(303862658) + kmzFileName);
            try
            {
                await BackgroundRunner.Run(() =>
                {
                    var legendDrawer = new GeoMapRenderer(ExportViewModel.CreateLayerViewModels(_extents), Colors.Transparent, null, null, false, false, false, 1);
                    var tileProcessor = new MapTileExporter(kmzFileName, _exportExtent.Clone(), legendDrawer.RenderBitmap);

                    tileProcessor.ExportTiles(false, 19, 12);
                });
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportException(ex);
            }

            BusyScope.End(busyId);
            MainViewModel.StatusBarViewModel.SetStatus(StringTable.Lookup(303862696) + Path.GetFileName(kmzFileName) + StringTable.Lookup(303945560), 100);
        }

        #region Overrides of ExportOperation
        public override bool TryExport()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Google Earth KMZ Files (*.kmz)|*.kmz",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = _fileName + "_PetrelImage"
            };

            var result = dialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    SaveImageAsync(dialog.FileName);
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionReporter.ReportException(ex);
                }
            }
            return false;
        }

        #endregion
    }
}

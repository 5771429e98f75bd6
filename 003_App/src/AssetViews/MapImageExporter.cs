/*
 * Exports a set of mosaic units as a single pyramid GeoTiff. The combined geographic extent is
 * computed once, when the exporter is built. ShowSaveDialog asks the user for a target file and
 * then starts SaveImageAsync. SaveImageAsync renders on a background task while a progress entry
 * is open, and it sends any error to the main error handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;

namespace AssetViews
{
    public sealed class MapImageExporter:MosaicInputBase
    {
        private readonly IEnumerable<MosaicUnit> _mosaicUnits;
        private readonly string _nameOfMosaic;
        private readonly GeographicExtent _totalExtent;

        public MapImageExporter(string nameOfMosaic, IEnumerable<MosaicUnit> mosaicUnits)
        {
            _mosaicUnits = mosaicUnits;
            _nameOfMosaic = nameOfMosaic;
            // The extent is fixed here, but RenderExtent enumerates _mosaicUnits again when it
            // renders.
            _totalExtent = TotalMosaicExtent();
        }

        public override string FormatDescription => "GeoTiff";

        private GeographicExtent TotalMosaicExtent()
        {

            var compExtent = new CompositeGeographicExtent(_mosaicUnits);
            return compExtent.Extent;
        }
        public async void SaveImageAsync(string path)
        {
            var progressId = ProgressTracker.Begin(ResourceStrings.Get(907088184) + path);
            try
            {
                await BackgroundTask.Run(() => RenderExtent(path));
            }
            catch (Exception ex)
            {
                MainErrorHandler.HandleException(ex);
            }
            // These lines follow the catch, so the progress entry is closed and the status message
            // is shown whether or not rendering threw.
            ProgressTracker.End(progressId);
            GlobalMessageViewModel.Instance.StatusBar.ShowMessage(ResourceStrings.Get(907088146) + Path.GetFileName(path) + ResourceStrings.Get(907040226), 100);
        }

        private void RenderExtent(string path)
        {
            var mosaicCreator = new MosaicImageCreator(MosaicCollection.CropMosaics(_mosaicUnits), Colors.Transparent, null, null, false, false, false, 1);
            // The image creator gets a clone rather than the stored _totalExtent.
            var extentProvider = _totalExtent.Clone();
            var imageCreator = new ImageCreator(path, extentProvider, mosaicCreator.CreateMosaicBitmap);
            imageCreator.CreatePyramidGeoTiff(false,19,12);
        }

        public override bool ShowSaveDialog()
        {
            var sfd = new Microsoft.Win32.SaveFileDialog
            {
                Filter = @"GeoTiff (.tif)|*.tif",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = _nameOfMosaic + ".tif"
            };
            // ShowDialog returns a nullable bool, so both a cancel (false) and null end here
            // without saving.
            if (sfd.ShowDialog() != true) return false;
            try
            {
               SaveImageAsync(sfd.FileName);
            }
            catch (Exception ex)
            {
                MainErrorHandler.HandleException(ex);
                return false;
            }

            // True means the save was started, not finished, because SaveImageAsync returns to its
            // caller at its first await.
            return true;
        }
    }
}

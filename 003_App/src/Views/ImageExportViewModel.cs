/*
 * Prepares an image export of the selected map layers. It works out the geographic extent to draw,
 * optionally widened for a frame and scale bar, and the pixel size that extent takes at the chosen
 * pixels per metre. Changing the frame option or the resolution rebuilds the extent, which resets
 * ImageWidth, ImageHeight and the warning brush bound to them. TryExport asks for a target file
 * and starts WriteImageFileAsync, which renders on a background task and writes either one file or
 * tiles. Every option property reads and writes the shared ImageExportOptions object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.FileHandling;

namespace Views
{
    public class ImageExportViewModel : ExportOperation
    {
        private readonly IEnumerable<MapLayerViewModelBase> _selectedChartElements;
        private readonly string _filename;
        private GeographicExtent _extent;
        private readonly ImageExportOptions _imageExportOptions;
        private int _imageWidth;
        private int _imageHeight;


        /// <summary>
        /// The options must be stored before GetExtent runs, because it reads IncludeFrameAndScale
        /// and PixelsPerMetre through them; the call also sets the initial image size.
        /// </summary>
        public ImageExportViewModel(string filename, IEnumerable<MapLayerViewModelBase> selectedChartElements, ImageExportOptions imageExportOptions)
        {
            _selectedChartElements = selectedChartElements;
            _filename = filename;
            _imageExportOptions = imageExportOptions;
            _extent = GetExtent();
        }

        public override string FormatDescription
        {
            get
            {
                return "Export a visualisation of the selected charts as an image (PNG, JPG)";
            }
        }

        public ImageExportOptions Options
        {
            get { return _imageExportOptions; }
        }

        #region Methods

        #region Data Processing

        private GeographicExtent GetExtent()
        {
            //extent of the selected charts
            GeographicExtent selectedExtent = new CompositeGeographicExtent(_selectedChartElements).Extent;
            // An absent or near-zero-size extent yields null and skips SetImageSize, so ImageWidth
            // and ImageHeight keep whatever they held before.
            if (selectedExtent == null || selectedExtent.Width < 0.000001 || selectedExtent.Height < 0.000001)
            {
                return null;
            }
            if (IncludeFrameAndScale)
            {
                //calculate chart  width and height of charts in metres
                double _eastingWidth = GeographicExtentExtensions.WidthInMetres(selectedExtent);
                double _northingHeight = GeographicExtentExtensions.HeightInMetres(selectedExtent);

                //extra chart extent necessary to include the grid and scale bar in the final image
                //at least 100 pixels each of the width and height of the final image are required
                double _frameAndScaleHeight = 100f / PixelsPerMetre;
                double _scaleBarWidth = 500f / PixelsPerMetre;
                // Each margin is a pixel count turned into metres and then into the extent's own
                // units, scaling the side by margin metres over side metres. At 1 pixel per metre,
                // with a chart 1000 m tall spanning 0.01, the bottom grows by 0.01/(1000/500) =
                // 0.005 (500 px) and the top by 0.01/(1000/100) = 0.001 (100 px). Left and right
                // each grow by a 100-pixel share of the width.
                selectedExtent = new GeographicExtent()
                {
                    MinLatitude = selectedExtent.MinLatitude - (selectedExtent.Height / (_northingHeight / _scaleBarWidth)),
                    MaxLatitude = selectedExtent.MaxLatitude + (selectedExtent.Height / (_northingHeight / _frameAndScaleHeight)),
                    MinLongitude = selectedExtent.MinLongitude - (selectedExtent.Width / (_eastingWidth / _frameAndScaleHeight)),
                    MaxLongitude = selectedExtent.MaxLongitude + (selectedExtent.Width / (_eastingWidth / _frameAndScaleHeight))
                };
            }

            SetImageSize(selectedExtent);
            return selectedExtent;
        }

        private void SetImageSize(GeographicExtent extent)
        {
            if (extent == null)
            {
                return;
            }
            // A null result from the calculator leaves the size unchanged; otherwise the int casts
            // truncate fractional sizes toward zero.
            var size = ExtentSizeCalculator.ComputeExtentPixelSize(extent, PixelsPerMetre);
            if (!size.HasValue)
            {
                return;
            }
            ImageWidth = (int)size.Value.Width;
            ImageHeight = (int)size.Value.Height;
        }
        #endregion // Data Processing

        #region Image Options

        public bool BackgroundColourEnabled
        {
            // This is the inverse of TransparentBackground, whose setter raises the change for it.
            get { return !TransparentBackground; }
        }

        /// <summary>
        /// Use a transparent background for the image.
        /// </summary>
        public bool TransparentBackground
        {
            get { return Options.TransparentBackground; }
            set
            {
                Options.TransparentBackground = value;
                OnPropertyChanged("BackgroundColourEnabled");
            }
        }
        public float PixelsPerMetre
        {
            get { return Options.PixelsPerMetre; }
            // The frame margins depend on this value, so the whole extent, and with it the size,
            // is rebuilt here.
            set
            {
                Options.PixelsPerMetre = value;
                _extent = GetExtent();
            }
        }

        public bool IncludeFrameAndScale
        {
            get { return Options.IncludeFrameAndScale; }
            set
            {
                Options.IncludeFrameAndScale = value;
                // Toggling this rebuilds the extent, since the margins exist only while it is on.
                _extent = GetExtent();
            }
        }
        public string ImageSizeString
        {
            get { return $"Width: {ImageWidth}, Height: {ImageHeight}"; }
        }
        public Brush ImageSizeBackground
        {
            get
            {
                // Tiled output, or both sides under 5000 pixels, shows no colour. Both sides under
                // 10000 shows orange, e.g. 6000 × 3000. Any side at 10000 or more shows red, e.g.
                // 12000 × 100.
                if (TileImage || (ImageWidth < 5000 && ImageHeight < 5000))
                {
                    return Brushes.Transparent;
                }
                else if (ImageWidth < 10000 && ImageHeight < 10000)
                {
                    return new SolidColorBrush(Colors.Orange) { Opacity = 0.6 };
                }
                else
                {
                    return new SolidColorBrush(Colors.Red) { Opacity = 0.6 };
                }
            }
        }
        public bool TileImage
        {
            get { return Options.TileImage; }
            set
            {
                Options.TileImage = value;
                OnPropertyChanged("ImageSizeBackground");
            }
        }
        public int ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
                // The size text and the warning brush both derive from the size, so all three are
                // raised.
                OnPropertyChanged("ImageWidth");
                OnPropertyChanged("ImageSizeString");
                OnPropertyChanged("ImageSizeBackground");
            }
        }
        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
                OnPropertyChanged("ImageHeight");
                OnPropertyChanged("ImageSizeString");
                OnPropertyChanged("ImageSizeBackground");
            }
        }
        #endregion // Image Options

        public override bool TryExport()
        {
            bool result = true;
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "PNG Image (*.png)|*.png|JPEG Image (*.jpg)|*.jpg",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = _filename + ".png"
            };

            var dialogResult = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both a cancel (false) and a null result mean
            // no export.
            if (dialogResult != result) return false;

            // The write is started without being awaited, so true comes back as soon as it begins.
            // Failures during the write are reported through ExceptionReporter inside that method
            // and never reach the caller.
            WriteImageFileAsync(saveFileDialog.FileName);
            return true;
        }


        /// <summary>
        /// Marks the status bar busy and renders and saves on a background task. The finally block
        /// restores the status bar and ends the busy scope even after an error.
        /// </summary>
        public async void WriteImageFileAsync(string filename)
        {
            MainViewModel.StatusBarViewModel.IsIndeterminate = true;
            MainViewModel.StatusBarViewModel.SetStatus("Exporting...", 0);
            var busyToken = BusyScope.Begin("Exporting image: " + filename);
            try
            {
                var resolutionScale = 2f;
                // The renderer gets half the pixel size together with a factor of 2, so a 4000 ×
                // 3000 image is laid out as 2000 × 1500 at scale 2.
                var exportSize = new Size(ImageWidth/ resolutionScale, ImageHeight/ resolutionScale);
                await BackgroundRunner.Run(() =>
                {
                    var chart = new GeoMapRenderer(ExportViewModel.CreateLayerViewModels(_selectedChartElements), this.TransparentBackground ? Colors.Transparent : this.Options.BackgroundColor,
                    _extent, exportSize, IncludeFrameAndScale,
                    Options.IncludeGridLines, Options.IncludeWaypoints, (int)resolutionScale);

                    // TileImage alone decides whether the chosen path goes to SaveChartToDirectory
                    // or to SaveChartToFile.
                    if (TileImage)
                    {
                        ImageTileRenderer.SaveChartToDirectory(filename, _extent, exportSize, 2000, chart.RenderBitmap, 2);
                    }
                    else
                    { 
                        ImageTileRenderer.SaveChartToFile(filename, _extent, exportSize, chart.RenderBitmap, 1000, null, 2);
                    }
                });
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportException(e);
            }
            finally
            {
                MainViewModel.StatusBarViewModel.IsIndeterminate = false;
                MainViewModel.StatusBarViewModel.SetStatus("Done", 0);
                BusyScope.End(busyToken);
            }
        }
        #endregion // Methods
    }
}

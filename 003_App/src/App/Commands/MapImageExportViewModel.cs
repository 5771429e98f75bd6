/*
 * Sizes and writes a PNG picture of a set of renderable map contexts. The merged extent of the
 * contexts is optionally padded for a frame and scale, then converted to a pixel width and height
 * at the chosen pixels-per-metre. Changing the resolution or the frame option repeats that step.
 * FormatOptions asks for a target file and starts SaveImageAsync. SaveImageAsync renders on a
 * background task at half the shown size and writes one PNG or a tiled set, with status bar
 * progress meanwhile. Every setting is read from and written to the shared options object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using LorroZo.Annotations;
using LorroZo.Core.Geo.Geometry;
using LorroZo.FileHandling;
using LorroZo.GraphicProcessing;


namespace App.Commands
{
    public sealed class MapImageExportViewModel : RuleBase
    {
        private readonly IEnumerable<ContextViewModel> _renderables;
        private readonly string _fileName;
        /// <summary>
        /// Padded extent that gets rendered. It is null when the contents have no usable size, and
        /// it is rebuilt whenever the resolution or the frame option changes.
        /// </summary>
        private GeographicExtent _imageExtent;
        private readonly ImageExportOptions _options;
        private int _imageWidth;
        private int _imageHeight;

        public MapImageExportViewModel(string fileName, IEnumerable<ContextViewModel> renderables, ImageExportOptions exportOptions)
        {
            _renderables = renderables;
            _fileName = fileName;
            _options = exportOptions;
            // Must run after _options is assigned, because the rebuild reads PixelsPerMetre and
            // IncludeFrameAndScale from it.
            _imageExtent = GetExportExtent();
        }

        public override string FormatDescription
        {
            get { return "Bitmap Image"; }
        }

        public ImageExportOptions Options
        {
            get { return _options; }
        }

        #region private methods

        private GeographicExtent GetExportExtent()
        {
            GeographicExtent extent = new CompositeGeographicExtent(_renderables).Extent;

            //if extent is too small nothing to do
            if (extent == null || extent.Width < 0.000001 || extent.Height < 0.000001)
                return null;

            //if we need to fit the frame and scale then adjust to fit
            if (IncludeFrameAndScale)
            {
                //get width and height in meters
                var widthInM = GeoExtentHelper.GetWidthInMetres(extent);
                var heightInM = GeoExtentHelper.GetHeightInMetres(extent);

                //title and margin sizes at the current resolution
                double titleHeight = 100f / PixelsPerMetre;
                double marginHeight = 500f / PixelsPerMetre;

                // Each term turns a padding in metres into degrees as span ÷ (span in metres ÷
                // padding). Example: at 0.5 pixels per metre the margin is 1000 m and the title
                // pad is 200 m. For a 0.1° tall extent measuring 10000 m, the bottom drops by 0.1
                // / (10000 / 1000) = 0.01° and the top rises by 0.002°.
                extent = new GeographicExtent
                {
                    MinLatitude = extent.MinLatitude - (extent.Height / (heightInM / marginHeight)),
                    MaxLatitude = extent.MaxLatitude + (extent.Height / (heightInM / titleHeight)),                    
                    MinLongitude = extent.MinLongitude - (extent.Width / (widthInM / titleHeight)),
                    MaxLongitude = extent.MaxLongitude + (extent.Width / (widthInM / titleHeight)),
                };
            }

            //update width and height
            UpdateWidthAndHeight(extent);

            // The early null return above skips sizing, so ImageWidth and ImageHeight keep
            // whatever values they held before.
            return extent;

        }

        //update image width and height on maps
        private void UpdateWidthAndHeight(GeographicExtent extent)
        {
            if (extent == null)
                return;

            // A null size also leaves the current width and height untouched. The int casts
            // truncate, so 1234.9 becomes 1234.
            var size = extent.GetWidthAndHeight(PixelsPerMetre);
            if (!size.HasValue) return;

            ImageWidth = (int) size.Value.Width;
            ImageHeight = (int) size.Value.Height;

        }

        #endregion


        public bool BackgroundColourEnabled
        {
            get { return !TransparentBackground; }
        }

        //background options
        public bool TransparentBackground
        {
            get { return Options.TransparentBackground; }
            set
            {
                Options.TransparentBackground = value;
                OnPropertyChanged("TransparentBackground");
            }
        }

        //pixels per metre
        public float PixelsPerMetre
        {
            get { return Options.PixelsPerMetre; }
            set
            {
                // The frame padding depends on the resolution, so the extent, and with it the
                // pixel size, is rebuilt here.
                Options.PixelsPerMetre = value;

                //update width and height to suit the new max bounding box
                _imageExtent = GetExportExtent();
            }
        }

        //frame and scale
        public bool IncludeFrameAndScale
        {
            get { return Options.IncludeFrameAndScale; }
            set
            {
                Options.IncludeFrameAndScale = value;

                //adjust image extent to suit new size
                _imageExtent = GetExportExtent();
            }
        }

        public string ImageSizeString
        {
            get { return $"Width {ImageWidth} , Height {ImageHeight}"; }
        }

        public System.Windows.Media.Brush ImageSizeBackground
        {
            get
            {
                // Colour cue for the size text. Tiled exports, or exports with both sides under
                // 5000 px, get no colour. Otherwise the cue is orange while both sides stay under
                // 10000 px and red beyond that, e.g. 7000 × 3000 is orange and 12000 × 100 is red.
                if (TileImage || (ImageWidth < 5000 && ImageHeight < 5000))
                    return System.Windows.Media.Brushes.Transparent;


                return (ImageWidth < 10000 && ImageHeight < 10000) ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange) { Opacity = .6} : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red) { Opacity = .6 };

            }
        }

        //tiling image options
        public bool TileImage
        {
            get { return Options.TileImage; }
            set
            {
                Options.TileImage = value;
                OnPropertyChanged("TileImage");
            }
        }

        public int ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                // Each size change also re-announces the summary text and TileImage, so bound
                // views read them again.
                _imageWidth = value;
                OnPropertyChanged("ImageWidth");
                OnPropertyChanged("ImageSizeString");
                OnPropertyChanged("TileImage");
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
                OnPropertyChanged("TileImage");
            }
        }

        /// <summary>
        /// async void: the caller is not told when writing ends, and errors are reported inside
        /// rather than thrown to it.
        /// </summary>
        public async void SaveImageAsync([NotNull] string fileName)
        {
            // Status bar goes to indeterminate progress and gains a message keyed by statusBarKey;
            // the finally block undoes all three whatever the outcome.
            AppViewModelLocator.StatusBarViewModel.IsIndeterminate = true;
            AppViewModelLocator.StatusBarViewModel.SetStatus(StringTable.GetString(-543159483), 0);
            var statusBarKey =
                ActiveDocuments.AddStatusBarMessage
                    ("Exporting Image :" + fileName);

            try
            {
                await TaskRunner.Run(() =>
                {
                    //calculate size and ensure images as large as possible
                    const float reduction = 2f;
                    // The renderer works at half the pixel size and is given the same factor as an
                    // int, e.g. 8000 × 6000 becomes a 4000 × 3000 render size.
                    var imageSize = new System.Windows.Size(ImageWidth/reduction, ImageHeight/reduction);

                    //create image renderer
                    var mapRenderer = new MapRenderer(ItemConverter.ToList(_renderables), TransparentBackground ? System.Windows.Media.Colors.Transparent : Options.BackgroundColor,
                        _imageExtent, imageSize, IncludeFrameAndScale, Options.IncludeGridLines, Options.IncludeWaypoints, (int)reduction);

                    //write tiled image file if required
                    if (TileImage)
                    {
                        // TileImage picks which ImageTiler writer is used. Both writers receive
                        // mapRenderer.CreateImage as a callback, together with the padded extent
                        // and the halved size.
                        ImageTiler.WriteTiledImageFileToPng(fileName, _imageExtent, imageSize, 2000, mapRenderer.CreateImage, 2);
                    }
                    else
                    {
                        //otherwise write single image
                        ImageTiler.WriteLargeImageToPng(fileName, _imageExtent, imageSize, mapRenderer.CreateImage, 1000, null, 2);
                    }
                    
                });
            }
            catch (Exception e)
            {
                // Any failure in rendering or writing lands here, so nothing escapes the async
                // void method.
                ExceptionReporter.ReportException(e);
            }
            finally
            {
                AppViewModelLocator.StatusBarViewModel.IsIndeterminate = false;
                AppViewModelLocator.StatusBarViewModel.SetStatus(StringTable.GetString(-543159530), 0);
                ActiveDocuments.ClearStatusBarMessageItem(statusBarKey);
            }

        }

        public override bool FormatOptions()
        {
            var s = true;

            var dlg = new SaveFileDialog
            {
                Filter = "PNG Files(*.png *.png)|*.png",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = _fileName + ".png"
            };



            // ShowDialog returns a nullable bool, so cancel (false) and null both return false
            // here.
            if (dlg.ShowDialog() != s)
                return false;

            // Not awaited: true comes back as soon as the export has started, before the file is
            // written.
            SaveImageAsync(dlg.FileName);

            return true;
        }
    }
}

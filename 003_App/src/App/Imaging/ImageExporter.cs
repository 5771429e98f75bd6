using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.FileHandling;
using Microsoft.Win32;

namespace App.Imaging
{
    /// <summary>
    /// Export operation that renders the given visuals to a PNG file. The extent and the pixel size
    /// are recomputed whenever the frame/scale option or the resolution changes.
    /// </summary>
    public sealed class ImageExporter : ExportOperation
    {
        readonly IEnumerable<ChoiceItem> visuals;
        readonly string filename;
        private GeographicExtent extent;
        private readonly ImageExportOptions options;
        private int width;
        private int height;

        /// <summary>
        /// Constructs a new <see cref="ImageExporter"/>.
        /// </summary>
        public ImageExporter(string filename, IEnumerable<ChoiceItem> visuals, ImageExportOptions exportOpts)
        {
            this.visuals = visuals; 
            this.filename = filename;
            options = exportOpts;
            // Options must be assigned first, because CalcExtetent reads IncludeFrameAndScale and
            // PixelsPerMetre through Options.
            extent = CalcExtetent();
        }

        public override string FormatDescription
        {
            get { return "PNG image file"; }
        }

        public ImageExportOptions Options
        {
            get { return options; }
        }

        /// <summary>
        /// Calculates the extent for the given visuals.
        /// </summary>
        private GeographicExtent CalcExtetent()
        {
            var extent = new CompositeGeographicExtent(visuals).Extent;
            // An empty extent, or one under 1e-6 degrees on either side, yields null. In that case
            // ImageWidth and ImageHeight are left at their previous values.
            if (extent == null || extent.Width < .000001 || extent.Height < .000001)
                return null;
            if (IncludeFrameAndScale)
            {

                 var oneKm = ExtentMetrics.OneKmInDegreesLong(extent);
                 var oneKmLat = ExtentMetrics.OneKmInDegreesLat(extent);
                
                 // The frame margin scales inversely with resolution. For example, PixelsPerMetre
                 // 0.5 gives mapHeightInKm 200 and mapWidthInKm 1000.
                 double mapHeightInKm = 100f / PixelsPerMetre;
                 double mapWidthInKm = 500f / PixelsPerMetre;

                 extent = new GeographicExtent()
                {
                    MinLatitude = extent.MinLatitude - (extent.Height / (oneKmLat / mapWidthInKm)),
                    MaxLatitude = extent.MaxLatitude + (extent.Height / (oneKmLat / mapHeightInKm)),
                    MinLongitude = extent.MinLongitude - (extent.Width / (oneKm / mapHeightInKm)),
                    MaxLongitude = extent.MaxLongitude + (extent.Width / (oneKm / mapHeightInKm))
                };
            }
                

            // The size is taken from the padded extent so that the frame margin is included in the
            // pixel count.
            SetImageSizeFromChange(extent);

            return extent;
        }

        private void SetImageSizeFromChange(GeographicExtent extent)
        {
            if (extent == null)
                return;

            var size = PixelSizing.ToSize(extent, PixelsPerMetre);

            // When no size can be derived, the previous width and height are kept.
            if (!size.HasValue)
                return;

            // The cast truncates, so 1234.9 becomes 1234.
            ImageWidth = (int) size.Value.Width;
            ImageHeight = (int) size.Value.Height;
        }

        public bool BackgroundColourEnabled
        {
            get { return !TransparentBackground; }
        }

        /// <summary>
        /// Gets/sets if the image uses a transparent background.
        /// </summary>
        public bool TransparentBackground
        {
            get { return Options.TransparentBackground; }
            set
            {
                Options.TransparentBackground = value;
                // BackgroundColourEnabled is derived from this value, so bindings must be told to
                // re-read it.
                NotifyPropertyChanged("BackgroundColourEnabled");
            }
        }


        /// <summary>
        /// Gets/sets how many pixels per meter should be exported
        /// </summary>
        public float PixelsPerMetre
        {
            get { return Options.PixelsPerMetre; }
            set
            {
                Options.PixelsPerMetre = value;
                // The extent is recalculated, since the frame margin depends on the resolution,
                // which also updates the pixel size.
                extent = CalcExtetent();
            }
        }
        public bool IncludeFrameAndScale
        {
            get { return Options.IncludeFrameAndScale; }
            set {
                Options.IncludeFrameAndScale = value;
                // Adds or removes the frame margin, which also updates the pixel size.
                extent = CalcExtetent();
            } 
        }



        /// <summary>
        /// Gets the friendly string that represents the image size
        /// for display to users.
        /// </summary>
        public string ImageSizeString
        {
            get { return string.Format("{0}px x {1}px", ImageWidth, ImageHeight); }
        }

        /// <summary>
        /// Gets the recommended background colour for the <see cref="ImageSizeString"/>
        /// region based on the area size that entails.
        /// </summary>
        public Brush ImageSizeBackground
        {
            get
            {
                // A tiled image is never flagged. Otherwise both sides must be under 5000 to stay
                // transparent, and under 10000 to get orange. For example, 6000 x 3000 gives
                // orange, and 12000 x 100 gives red.
                if (TileImage || ImageWidth < 5000 && ImageHeight < 5000)
                    return Brushes.Transparent;
                if (ImageWidth < 10000 && ImageHeight < 10000)
                    return new SolidColorBrush(Colors.Orange) {Opacity = 0.6};
                return new SolidColorBrush(Colors.Red) {Opacity = 0.6};
            }
        }

        /// <summary>
        /// Should we tile
        /// </summary>
        public bool TileImage
        {
            get { return Options.TileImage; }
            set
            {
                Options.TileImage = value;
                // Only the size background depends on tiling.
                NotifyPropertyChanged("ImageSizeBackground");
            }
        }
        /// <summary>
        /// Gets/sets how wide the image will be, in pixels.
        /// </summary>
        public int ImageWidth
        {
            get { return width; }
            set
            {
                width = value;
                NotifyPropertyChanged("ImageWidth");
                NotifyPropertyChanged("ImageSizeString");
                NotifyPropertyChanged("ImageSizeBackground");
            }
        }

        /// <summary>
        /// Gets/sets how tall the image will be, in pixels.
        /// </summary>
        public int ImageHeight
        {
            get { return height; }
            set
            {
                height = value;
                NotifyPropertyChanged("ImageHeight");
                NotifyPropertyChanged("ImageSizeString");
                NotifyPropertyChanged("ImageSizeBackground");
            }
        }
        

        /// <summary>
        /// Renders the image in the background and saves it to the given path.
        /// </summary>
        public async void SaveToFile(string path)
        {
            // This method is async void, so callers cannot await it. It returns to the caller at
            // the first await, while rendering continues in the background.
            ApplicationShell.StatusBarViewModel.IsIndeterminate = true;
            ApplicationShell.StatusBarViewModel.SetStatus("Saving image file", 0);
            var status = ProgressTracker.For(string.Format("Saving {0} file", path));

            try
            {
                await TaskRunner.Run(() =>
                {
                    // The size is divided by a float, so odd sizes are not truncated: 4001 x 3000
                    // gives 2000.5 x 1500. The same factor is passed to the renderer and the
                    // writers.
                    var a = 2f;
                    var sz = new Size(ImageWidth / a, ImageHeight / a);
                    var renderer = new ImageRenderer(LayerCollector.ToList(visuals), TransparentBackground ? Colors.Transparent : Options.BackgroundColor, extent, sz, IncludeFrameAndScale, Options.IncludeGridLines, Options.IncludeWaypoints, (int)a);
                    if (TileImage)
                    {
                        // Each tile is at most 2000 units on a side.
                        const int maxImageSize = 2000;
                        ImageWriter.CreateImages(path, extent, sz, maxImageSize, renderer.RenderMap, 2);
                    }
                    else
                        ImageWriter.CreateImage(path, extent, sz, renderer.RenderMap, 1000, null, 2);
                });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. In an async void method, a rethrown
                // exception would escape to the dispatcher.
                ExceptionReporter.ReportException(ex);
            }
            finally
            {
                // Runs on success or failure so that the status bar and progress entry are always
                // reset.
                ApplicationShell.StatusBarViewModel.IsIndeterminate = false;
                ApplicationShell.StatusBarViewModel.SetStatus("Ready", 0);
                ProgressTracker.End(status);
            }
        }

        /// <summary>
        /// Brings up a Save File dialog to ask the user to pick where
        /// to save the given file from Export.
        /// </summary>
        public override bool TryExport()
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Image files (PNG)|*.png",
                FilterIndex = 1,
                RestoreDirectory = true,
                FileName = filename + ".png"
            };

            bool? dialogResult = dialog.ShowDialog();

            // Both a cancelled dialog (false) and a closed dialog (null) count as not exported.
            if (dialogResult != true)
                return false;

            // Returns true once saving has started, not when the file has been written.
            SaveToFile(dialog.FileName);
            return true;
        }
    }
}

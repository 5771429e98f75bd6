/*
 * Displays a background image on a geo plotter and lets the user georeference it by hand. The
 * constructor builds a layer stack with an extent layer and a waypoint layer, and hooks the
 * plotter's pin-drop and calibrate events. It also forwards the model's Name, Extent and Opacity
 * changes. AddCalibrationPoint passes the collected points to CalibrateCalculate, which writes a
 * new geographic extent to the model; the plotter is then asked to show that extent. CalibrateMode
 * is the one state behind the two boolean mode flags.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Media;
using LorroZo.Models;
using LorroZo.Core.Geo.Geometry;

namespace App.Commands
{
    public sealed class BackgroundImageViewModel : ViewModelBase3, IDisplayable, IExtentSource
    {
        /// <summary>
        /// The selection modes for calibration; DragCalibrating and PointCalibrating are each true
        /// for one of the non-None values.
        /// </summary>
        public enum CalibrationMode
        {
            None,
            DragSelection,
            PointSelection
        }

        private LayerCollection _layers;
        private BackgroundImage _model;
        private LorroZo.UserControls.GeoPlotterVisualProvider _visualProvider;

        public BackgroundImageViewModel(BackgroundImage m)
        {
            Model = m;
            _layers = new LayerCollection();
            // The extent layer wraps this object and is marked as extent provider; it goes in at
            // 50, and the waypoint layer below uses 100.
            var extentSettings = new VisualExtentSettings(this);
            extentSettings.ExtentProvider = true;
            _layers.AddLayer(50, extentSettings);
            var visualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(_layers, true, 2, false, default(Color?));
            // The calibrate option is offered only when the image is not tiled.
            visualProvider.ShowCalibrate = !m.Tiled;
            VisualProvider = visualProvider;

            VisualProvider.ContextMenuGenerator = new ContextMenuBuilder(this, this.VisualProvider.SelectionManager);


            WaypointViewModelManager = new WaypointLayerViewModel(
                    _layers,
                    100,
                    VisualProvider.SelectionManager,
                    false,
                    null);


            // Pins dropped on the plotter are handed to the waypoint layer, which shares the
            // plotter's selection manager.
            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.HandlePinDropped;

            // Only these three model properties are raised again from this object, under the same
            // names, so bindings to the pass-through properties below refresh.
            m.PropertyChanged += (o, c) =>
            {
                if (c.PropertyName == "Name" || c.PropertyName == "Extent" || c.PropertyName == "Opacity")
                    OnPropertyChanged(c.PropertyName);
            };

            // Each calibrate request builds a new popup view model; when the click has
            // coordinates, Y becomes the latitude and X the longitude.
            VisualProvider.GeoPlotterVisualCalibrate += (o, c) =>
            {
                CalibratePopupViewModel = new CalibratePopupViewModel(this, c.CalibratePopUp);

                if (c.ClickCoordinates.HasValue)
                {
                    CalibratePopupViewModel.Latitude = c.ClickCoordinates.Value.Y;
                    CalibratePopupViewModel.Longitude = c.ClickCoordinates.Value.X;
                }

                CalibratePopupViewModel.IsOpen = true;
            };
        }

        public WaypointLayerViewModel WaypointViewModelManager { get; }

        private CalibratePopupViewModel _vm;
        public CalibratePopupViewModel CalibratePopupViewModel { get { return _vm; } set { _vm = value; OnPropertyChanged("CalibratePopupViewModel"); } }

        public double Opacity
        {
            get
            {
                return Model.Opacity;
            }

            set
            {
                Model.Opacity = value;
            }
        }

        private CalibrationMode _calibmode;
        public CalibrationMode CalibrateMode
        {
            get
            {
                return _calibmode;
            }
            set
            {
                // The two flags are computed from the mode, so they must be notified whenever the
                // mode changes.
                _calibmode = value; OnPropertyChanged("CalibrateMode");
                OnPropertyChanged("DragCalibrating");
                OnPropertyChanged("PointCalibrating");
            }
        }

        public bool DragCalibrating {
            get
            {
                return CalibrateMode == CalibrationMode.DragSelection;
            }
            set
            {
                // Turning drag mode on drops any points collected so far; turning it off returns
                // to None whatever the current mode is.
                if (value)
                {
                    CalibrationPoints.Clear();
                    CalibrateMode = CalibrationMode.DragSelection;
                }
                else
                {
                    CalibrateMode = CalibrationMode.None;
                }
            }
            }
        public bool PointCalibrating
        {
            get
            {
                return CalibrateMode == CalibrationMode.PointSelection;
            }
            set
            {
                // Turning point mode on clears the points only when it is not already active; any
                // other call, including true while already in point mode, sets None.
                if (value && CalibrateMode != CalibrationMode.PointSelection)
                {
                    CalibrationPoints.Clear();
                    CalibrateMode = CalibrationMode.PointSelection;
                }
                else
                {
                    CalibrateMode = CalibrationMode.None;
                }
            }
        }

        private List<CalibrationPoint> _calibrationPoints;
        /// <summary>
        /// The list is created on first access, so callers never get null.
        /// </summary>
        public List<CalibrationPoint> CalibrationPoints { get {
                if (_calibrationPoints == null)
                {
                    _calibrationPoints = new List<CalibrationPoint>();
                }
                return _calibrationPoints;
            } }

        public void AddCalibrationPoint(CalibrationPoint p)
        {
            // Adding a point always puts the view into point mode, even after drag mode.
            CalibrateMode = CalibrationMode.PointSelection;

            // if 2 points already, clear and start over
            if (CalibrationPoints.Count >= 2)
            {
                CalibrationPoints.Clear();
            }
            CalibrationPoints.Add(p);

            // The extent is recalculated after every point; with one point the image only moves,
            // and with two it is also rescaled.
            CalibrateCalculate();

            // The plotter is then pointed at the extent just written to the model.
            VisualProvider.DesiredExtent = Extent;
        }

        void CalibrateCalculate()
        {
            double height = Model.PixelHeight;
            double width = Model.PixelWidth;

            // One point moves the image and keeps its span. Example: 1000x500 px image, extent 4
            // wide and 2 high, pixel (250,100) set to GPS (10,50): xPer 0.25 and yPer 0.2 give
            // longitudes 9 to 13 and latitudes 48.4 to 50.4.
            if (CalibrationPoints.Count == 1)
            {
                var point = CalibrationPoints[0];
                var xPer = point.PixelPosition.X / width;
                var yPer = point.PixelPosition.Y / height;
                // Pixel rows grow downward, so the offset is added to GPS Y to reach the top edge,
                // which becomes MaxLatitude.
                var extentlat = point.GPSPosition.X - (Model.Extent.Width * xPer);
                var extentlon = point.GPSPosition.Y + (Model.Extent.Height * yPer);

                var model = Model;
                void applyExtent()
                {
                    // The initializer reads model.Extent before it is replaced, so the new extent
                    // keeps the old width and height.
                    model.Extent = new GeographicExtent()
                    {
                        MinLongitude = extentlat,
                        MaxLongitude = extentlat + model.Extent.Width,
                        MinLatitude = extentlon - model.Extent.Height,
                        MaxLatitude = extentlon
                    };
                }
                applyExtent();
            }
            else if (CalibrationPoints.Count == 2)
            {
                var point1 = CalibrationPoints[0];
                var point2 = CalibrationPoints[1];

                // Absolute differences make both spans non-negative whatever order the two points
                // were picked in.
                var gpsXDP = Math.Abs(point1.GPSPosition.X - point2.GPSPosition.X);
                var gpsYDP = Math.Abs(point1.GPSPosition.Y - point2.GPSPosition.Y);

                // Two points sharing a pixel X or Y make this zero; that axis then keeps its
                // current span, as with one point.
                var pixelXDP = Math.Abs(point1.PixelPosition.X - point2.PixelPosition.X);
                var pixelYDP = Math.Abs(point1.PixelPosition.Y - point2.PixelPosition.Y);

                // Example: image 1000x500, point1 pixel (100,100) at GPS (10,50), point2 pixel
                // (300,200) at GPS (12,49): spans are 2*1000/200=10 and 1*500/100=5, so longitudes
                // run 9 to 19 and latitudes 46 to 51.
                var latitudeSpan = pixelXDP > 0 ? gpsXDP * (width / pixelXDP) : Model.Extent.Width;
                var longitudeSpan = pixelYDP > 0 ? gpsYDP * (height / pixelYDP) : Model.Extent.Height;

                var xPer = point1.PixelPosition.X / width;
                var yPer = point1.PixelPosition.Y / height;

                // Only point1 anchors the position; point2 only sets the scale.
                var extentlat = point1.GPSPosition.X - (latitudeSpan * xPer);
                var extentlon = point1.GPSPosition.Y + (longitudeSpan * yPer);

                var model = Model;
                void applyExtent()
                {
                    model.Extent = new GeographicExtent()
                    {
                        MinLongitude = extentlat,
                        MaxLongitude = extentlat + latitudeSpan,
                        MinLatitude = extentlon - longitudeSpan,
                        MaxLatitude = extentlon
                    };
                }
                applyExtent();
            }
        }
        /// <summary>
        /// Name, Opacity and Extent read and write the model directly; their change notices come
        /// back through the model's PropertyChanged handler.
        /// </summary>
        public override string Name
        {
            get
            {
                return Model.Name;
            }

            set
            {
                Model.Name = value;
            }
        }

        public GeographicExtent Extent
        {
            get
            {
                return Model.Extent;
            }

            set
            {
                Model.Extent = value;
            }
        }

        public BackgroundImage Model { get { return _model; } set { _model = value; } }

        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider { get { return _visualProvider; } set { _visualProvider = value; } }

        public override string ImageSource
        {
            get
            {
                return "/Resources/Images/background.ico";
            }
        }

        public IEnumerable<object> ProvideMenuItems(System.Windows.Controls.ContextMenu c)
        {
            // The plotter's own menu items come first; a separator and the undo/redo items follow
            // only when the shared undo manager has something to undo or redo.
            var items = new List<object>();
            foreach (var item in VisualProvider.ProvideMenuItems())
            {
                items.Add(item);
            }

            if (WaypointLayerViewModel.GetUndoManager().CanRedo() || WaypointLayerViewModel.GetUndoManager().CanUndo())
            {
                items.Add(new System.Windows.Controls.Separator());
                foreach (var item in WaypointLayerViewModel.GetUndoManager().CreateMenuItems())
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }
}

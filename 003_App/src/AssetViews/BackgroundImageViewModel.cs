/*
 * Presents a background image as a layer on the geo plotter and places it on the map from
 * calibration points. The constructor builds the layer collection, the visual provider and a
 * waypoint layer, which share one selection manager. It then routes pin drops, calibrate requests
 * and the Delete, Undo and Redo commands into this object. Calibration runs through CalibrateMode
 * and CalibrationPoints: each point added recomputes the image's geographic extent from
 * pixel-to-GPS pairs through an ExtentZoomCommand, and the visual provider is then given Extent to
 * show.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.UserControls;
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AssetViews
{
    public sealed partial class BackgroundImageViewModel : LayerViewModel, IMenuProvider, ICommandHost
    {
        PlotLayerCollection layer;
        private WaypointLayerViewModel waypointViewModelManager;
        private readonly CommandSink commandSink;
        private UndoRedoManager undoManager;

        private BackgroundImage model;
        private GeoPlotterVisualProvider visualProvider;

        public BackgroundImageViewModel(BackgroundImage model)
        {
            this.model = model;
            layer = new PlotLayerCollection();
            // The image layer gets an extent provider wrapping this view model, flagged as an
            // extent provider.
            layer.AddImage(50, new PlotterExtentProvider(this) { ExtentProvider = true });
            // Calibration controls are hidden for tiled images.
            VisualProvider = new GeoPlotterVisualProvider(layer, true)
            {
                ShowCalibrate = !model.Tiled
            };

            VisualProvider.ContextMenuGenerator = new ContextMenuGenerator(this);

            // The waypoint layer takes the visual provider's selection manager, so CanExecute and
            // Delete see the same selection that the plotter shows.
            waypointViewModelManager = new WaypointLayerViewModel(layer, 100, VisualProvider.SelectionManager);


            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.HandleMapPinDropped;

            // Only Opacity, VisibilityEnum and AssetVisibility changes on the model are raised
            // again on this view model, so bindings to those proxies refresh when the model
            // changes.
            model.PropertyChanged += (e, d) =>
            {
                if (d.PropertyName == nameof(Opacity) ||
                    d.PropertyName == nameof(VisibilityEnum) ||
                    d.PropertyName == nameof(AssetVisibility))
                {
                    OnPropertyChanged(d.PropertyName);
                }
            };
            VisualProvider.GeoPlotterVisualCalibrate += VisualProvider_GeoPlotterVisualCalibrate;

            commandSink = new CommandSink();
            // Undo and Redo go through the UndoManager property, so the manager is created the
            // first time either command is queried.
            commandSink.Add(ApplicationCommands.Delete, (o) => CanExecute(o), _ => Delete(_));
            commandSink.Add(ApplicationCommands.Undo, (s) => UndoManager.CanUndo(), s => UndoManager.Undo());
            commandSink.Add(ApplicationCommands.Redo, s => UndoManager.CanRedo(), s => UndoManager.Redo());
        }


        public WaypointLayerViewModel WaypointViewModelManager
        {
            get { return waypointViewModelManager; }
        }

        public CommandSink CommandSink
        {
            get { return commandSink; }
        }

        public UndoRedoManager UndoManager
        {
            // Built lazily from the undo action that WaypointLayerViewModel supplies.
            get { return undoManager ?? (undoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager())); }
        }

        /// <summary>
        /// Delete is enabled when an asset is selected or the selected region holds at least one
        /// point. A null point list compares as not greater than zero and yields false.
        /// </summary>
        bool CanExecute(object parameter)
        {
            if (VisualProvider.SelectionManager.SelectedAsset != null)
            {
                return true;
            }
            if (VisualProvider.SelectionManager.GetSelectedRegionPoints()?.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every selected waypoint in one call, whatever selection enabled the command.
        /// </summary>
        void Delete(object parameter)
        {
            WaypointViewModelManager.RemoveMultipleWaypoints(VisualProvider.SelectionManager.GetAllSelectedWaypoints());
        }

        CalibrationPopup calibratePopupViewModel;
        public CalibrationPopup CalibratePopupViewModel
        {
            get { return calibratePopupViewModel; }
            set
            {
                calibratePopupViewModel = value;
                OnPropertyChanged(nameof(CalibratePopupViewModel));
            }
        }


        /// <summary>
        /// Each calibrate request replaces the popup with a new one bound to the request's target.
        /// Location X is the longitude and Y the latitude. The popup opens only after any
        /// coordinates are set.
        /// </summary>
        void VisualProvider_GeoPlotterVisualCalibrate(object sender, CalibrateRequestEventArgs e)
        {
            CalibratePopupViewModel = new CalibrationPopup(this, e.Target);
            if (e.Location.HasValue)
            {
                CalibratePopupViewModel.Latitude = e.Location.Value.Y;
                CalibratePopupViewModel.Longitude = e.Location.Value.X;
            }
            CalibratePopupViewModel.IsOpen = true;
        }



        public double Opacity
        {
            get { return Model.Opacity; }
            set { Model.Opacity = value; }
        }

        CalibrationMode calibrateMode;
        /// <summary>
        /// The setter also raises DragCalibrating and PointCalibrating, because both are derived
        /// from this mode.
        /// </summary>
        public CalibrationMode CalibrateMode
        {
            get { return calibrateMode; }
            set
            {
                calibrateMode = value;
                OnPropertyChanged(nameof(CalibrateMode));
                OnPropertyChanged(nameof(DragCalibrating));
                OnPropertyChanged(nameof(PointCalibrating));
            }
        }

        public bool DragCalibrating
        {
            get
            {
                return CalibrateMode == CalibrationMode.CalibratingDraggable;
            }
            set
            {
                // Entering drag mode always discards earlier points.
                if (value) { CalibrationPoints.Clear(); CalibrateMode = CalibrationMode.CalibratingDraggable; }
                else CalibrateMode = CalibrationMode.NotCalibrating;

            }
        }
        public bool PointCalibrating
        {
            get
            {
                return CalibrateMode == CalibrationMode.CalibratingPoint;
            }
            set
            {
                // Setting true while already in point mode turns calibration off, so repeated true
                // values toggle it. Any false value also ends calibration.
                if (value && CalibrateMode != CalibrationMode.CalibratingPoint) { CalibrationPoints.Clear(); CalibrateMode = CalibrationMode.CalibratingPoint; }
                else CalibrateMode = CalibrationMode.NotCalibrating;
            }
        }
        List<CalibrationPoint> calibrationPoints;
        public List<CalibrationPoint> CalibrationPoints
        {
            get
            {
                if (calibrationPoints == null)
                {
                    calibrationPoints = new List<CalibrationPoint>();
                }
                return calibrationPoints;
            }
        }

        /// <summary>
        /// A third point starts a new pair: at two stored points the list is cleared before the
        /// add. Extent is read after CheckCalibration so the view is given the recomputed extent.
        /// </summary>
        public void AddCalibrationPoint(CalibrationPoint pt)
        {
            this.CalibrateMode = CalibrationMode.CalibratingPoint;
            if (CalibrationPoints.Count >= 2) { CalibrationPoints.Clear(); }
            CalibrationPoints.Add(pt);
            CheckCalibration();
            VisualProvider.DesiredExtent = Extent;
        }

        /// <summary>
        /// With one point, the image keeps its current geographic size and is shifted so that point
        /// lands on its GPS position. Example: a 1000x500 px image spanning 2 by 1 degrees, with
        /// pixel (250,100) at GPS (10,50). Then x=0.25 and y=0.2, minLong=9.5 and maxLat=50.2,
        /// giving 9.5 to 11.5 longitude and 49.2 to 50.2 latitude. Pixel Y grows downward, so
        /// latitude is added going up.
        /// </summary>
        void CheckCalibration()
        {
            if (CalibrationPoints.Count == 1)
            {
                var p = CalibrationPoints[0];
                double w = Model.PixelHeight;
                var h = Model.PixelWidth;
                var x = p.PixelPosition.X / h;
                var y = p.PixelPosition.Y / w;

                var minLong = p.GPSPosition.X - Model.Extent.Width * x;
                var maxLat = p.GPSPosition.Y + Model.Extent.Height * y;
                new ExtentZoomCommand(Model,  new GeographicExtent
                {
                    MinLongitude = minLong,
                    MaxLongitude = minLong + Model.Extent.Width,
                    MinLatitude = maxLat - Model.Extent.Height,
                    MaxLatitude = maxLat
                }).getExecute();
            }
             else if (CalibrationPoints.Count == 2)
            {
                double pixelHeight = Model.PixelHeight;
                double pixelWidth = Model.PixelWidth;

                CalibrationPoint point1 = CalibrationPoints[0];
                CalibrationPoint point2 = CalibrationPoints[1];

                // Absolute differences make the result independent of which point was added first.
                double gpsXDif = Math.Abs(point1.GPSPosition.X - point2.GPSPosition.X);
                double gpsYDif = Math.Abs(point1.GPSPosition.Y - point2.GPSPosition.Y);
                double pixelXDif = Math.Abs(point1.PixelPosition.X - point2.PixelPosition.X);
                double pixelYDif = Math.Abs(point1.PixelPosition.Y - point2.PixelPosition.Y);

                // Despite the names, these are the full spans of the image in degrees. Example:
                // points at pixels (100,100) and (600,300), at GPS (10,50) and (11,49.5), on a
                // 1000x500 image. Then hPerPixel=1*1000/500=2 and vPerPixel=0.5*500/200=1.25. If
                // both points share a pixel column or row, the double division yields infinity or
                // NaN.
                var hPerPixel = gpsXDif * (pixelWidth / pixelXDif);
                var vPerPixel = gpsYDif * (pixelHeight / pixelYDif);

                var x = point1.PixelPosition.X / pixelWidth;
                var y = point1.PixelPosition.Y / pixelHeight;

                // Continuing the example: x=0.1 and y=0.2, so minLong=9.8 and maxLat=50.25. The
                // extent becomes 9.8 to 11.8 longitude and 49.0 to 50.25 latitude.
                var minLong = point1.GPSPosition.X - hPerPixel * x;

                var maxLat = point1.GPSPosition.Y + vPerPixel * y;

                new ExtentZoomCommand(Model, new GeographicExtent
                {
                    MinLongitude = minLong,
                    MaxLongitude = minLong + hPerPixel,
                    MinLatitude = maxLat - vPerPixel,
                    MaxLatitude = maxLat
                }).getExecute();
                
            }
        }
      
        public override string Name { get { return Model.Name; } set { Model.Name = value; } }

        public GeographicExtent Extent
        {
            get { return Model.Extent; }
            set { Model.Extent = value; }
        }

        public BackgroundImage Model
        {
            get { return model; }
            set { model = value; }
        }

        public GeoPlotterVisualProvider VisualProvider
        {
            get { return visualProvider; }
            set { visualProvider = value; }
        }

        public override string ImageSource
        {
            get { return "/images/imagedataicon.png"; }
        }

        /// <summary>
        /// The menu holds only the undo and redo items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            List<object> items = new List<object>();

            // Undo/redo
            items.AddRange(UndoManager.CreateMenuItems());

            return items;
        }
    }
}

using System;
using System.Collections.Generic;
using LorroZo.Models;
using DevComponents.WpfDock;
using System.Windows.Controls;
using LorroZo.UserControls;
using LorroZo.ViewModels;
using System.Windows;
using LorroZo.Core.Geo.Geometry;
using System.Windows.Input;
using DotSpatial.Projections;

namespace App.Commands
{
    /// <summary>
    /// Acts as an abstracted SOURCE OF TRUTH surrounding a background image.
    /// </summary>
    public sealed partial class BackgroundImageViewModel : MapItemViewModel, IMenuProvider, ICommandSinkProvider
    {
        private MapSurface mapSurface;
        private WaypointLayerViewModel waypointsViewModel;
        private readonly CommandSink commandSink;
        private UndoRedoManager undoManager;
        private CalibrationPopup calibratePopupViewModel;
        private CalibrationMode calibrateMode;
        private List<CalibrationPoint> calibrationPoints;
        private BackgroundImage model;
        private GeoPlotterVisualProvider visualProvider;

        /// <summary>
        /// Initialises a new instance of the <see cref="BackgroundImageViewModel"/> class.
        /// </summary>
        /// <param name="backgroundImage">
        /// The background image.
        /// </param>
        public BackgroundImageViewModel(BackgroundImage backgroundImage)
        {
            // Model is assigned first because the extent provider and the property-changed handler
            // below both read it.
            Model = backgroundImage;

            mapSurface = new MapSurface();
            mapSurface.Initialise(50, new ExtentProviderSource(this) { ExtentProvider = true });

            // Calibration is offered only for untiled images.
            VisualProvider = new GeoPlotterVisualProvider(mapSurface, true, 2, false, null, true, false)
            {
                ShowCalibrate = !backgroundImage.Tiled,
                ContextMenuGenerator = new ContextMenuGenerator(this)
            };

            waypointsViewModel = new WaypointLayerViewModel(mapSurface, 100, VisualProvider.SelectionManager, false);

            //Forward pins dropped on the visual provider to the waypoint manager.
            VisualProvider.GeoPlotterVisualPinDropped += WaypointViewModelManager.VisualDropped;

            // Only these three model properties are re-raised; other model changes do not reach
            // bindings on this view model.
            backgroundImage.PropertyChanged += (a, d) =>
            {
                if (d.PropertyName == nameof(Model.IsCalibrating) ||
                    d.PropertyName == nameof(Model.Tiled) ||
                    d.PropertyName == nameof(Model.Url))
                {
                    //Propagate a property change through this view model too.
                    OnPropertyChanged(d.PropertyName);
                }
            };

            // Each calibrate request replaces the popup with a new one, so values typed into an
            // earlier popup are not kept.
            VisualProvider.GeoPlotterVisualCalibrate += (a, d) =>
            {
                CalibratePopupViewModel = new CalibrationPopup(this, d.IndexedCalibration);

                // With no position, the popup keeps whatever latitude and longitude it starts
                // with.
                if (d.Position.HasValue)
                {
                    CalibratePopupViewModel.Latitude = d.Position.Value.Y;
                    CalibratePopupViewModel.Longitude = d.Position.Value.X;
                }

                CalibratePopupViewModel.IsOpen = true;
            };

            //Initialise a new instance of the CommandSink class:
            commandSink = new CommandSink();

            //Register a sink for the delete action.
            CommandSink.Register(ApplicationCommands.Delete,
                d => DeleteCanExecute(),
                d => DeleteExecuted());

            // Undo and redo go through the shared global undo manager, so they can reverse
            // commands issued from other views too.
            CommandSink.Register(ApplicationCommands.Undo, d => UndoManager.CanUndo(), d => UndoManager.Undo());
            CommandSink.Register(ApplicationCommands.Redo, d => UndoManager.CanRedo(), d => UndoManager.Redo());
        }

        public WaypointLayerViewModel WaypointViewModelManager => waypointsViewModel;

        public CommandSink CommandSink => commandSink;

        /// <summary>
        /// Created on first use so every caller shares one wrapper around the global undo manager.
        /// </summary>
        public UndoRedoManager UndoManager => undoManager ?? (undoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager()));

        private bool DeleteCanExecute()
        {
            // Either a single selected asset or a non-empty multi-selection enables delete; a null
            // selection list counts as empty.
            return VisualProvider.SelectionManager.SelectedAsset != null
                || VisualProvider.SelectionManager.GetSelectedAssets()?.Count > 0;
        }

        private void DeleteExecuted()
        {
            WaypointViewModelManager.DeleteAssets(VisualProvider.SelectionManager.GetSelectedWaypoints());
        }

        #region Calibration

        public CalibrationPopup CalibratePopupViewModel
        {
            get
            {
                return calibratePopupViewModel;
            }

            set
            {
                calibratePopupViewModel = value;
                OnPropertyChanged(nameof(CalibratePopupViewModel));
            }
        }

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

        /// <summary>
        /// Gets or sets the current calibration mode.
        /// </summary>
        public CalibrationMode CalibrateMode
        {
            get
            {
                return calibrateMode;
            }

            set
            {
                calibrateMode = value;
                // Listeners bound to "Calibrating" are notified although this class shows no
                // member by that name.
                OnPropertyChanged("Calibrating");
                OnPropertyChanged(nameof(DragCalibrating));
                OnPropertyChanged(nameof(PointCalibrating));
            }
        }

        public bool DragCalibrating
        {
            get => CalibrateMode == CalibrationMode.Drag;
            set
            {
                if (value)
                {
                    //Reset calibration points because we are about to draw again.
                    CalibrationPoints.Clear();

                    //Set the GeoPlotter into calibrating mode.
                    CalibrateMode = CalibrationMode.Drag;
                }
                else
                {
                    //Revert the type of calibration to none.
                    CalibrateMode = CalibrationMode.None;
                }
            }
        }

        public bool PointCalibrating {
            get => CalibrateMode == CalibrationMode.Point;
            set
            {
                // Setting true while already in point mode falls through to the else branch and
                // turns calibration off, so the setter toggles rather than sets.
                if(value && CalibrateMode != CalibrationMode.Point)
                {
                    //Reset calibration points because we are about to draw again.
                    CalibrationPoints.Clear();

                    //Set the GeoPlotter into calibrating mode.
                    CalibrateMode = CalibrationMode.Point;
                }
                else
                {
                    //Revert the type of calibration to none.
                    CalibrateMode = CalibrationMode.None;
                }
            }
        }

        /// <summary>
        /// Gets the calibration points placed so far.
        /// </summary>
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
        /// At most two points are kept: a third point starts a fresh pair. For example, points A,
        /// B, C leave only C, which calibrates as a single point.
        /// </summary>
        public void AddCalibrationPoint(CalibrationPoint calibrationPoint)
        {
            // Adding a point always forces point mode, even when drag mode was active.
            CalibrateMode = CalibrationMode.Point;
            if (CalibrationPoints.Count >= 2)
            {
                CalibrationPoints.Clear();
            }

            CalibrationPoints.Add(calibrationPoint);

            Calibrate();

            // Runs after Calibrate so the plotter asks for the newly moved extent.
            VisualProvider.DesiredExtent = Extent;
        }

        /// <summary>
        /// One point shifts the image and keeps its current size; two points also rescale it. Any
        /// other count leaves the extent untouched.
        /// </summary>
        private void Calibrate()
        {
            // Pixel Y counts downward from the top of the image, while latitude grows upward;
            // hence the top is found by adding and the bottom by subtracting.
            var refPixelHeight = Model.PixelHeight;
            var refPixelWidth = Model.PixelWidth;
            if (CalibrationPoints.Count == 1)
            {
                var calibrationPoint = CalibrationPoints[0];

                //Move the extent of the background image so the calibration point sits in the same place.
                double imageLHSGPS = calibrationPoint.GPSPosition.X - (calibrationPoint.PixelPosition.X / refPixelWidth) * (Extent.Width);

                double ratioAlongHeightOfImage = calibrationPoint.PixelPosition.Y / refPixelHeight;
                double imageTopGPS = calibrationPoint.GPSPosition.Y + (Extent.Height) * ratioAlongHeightOfImage;
                double imageBottomGPS = imageTopGPS - (Extent.Height);

                // Goes through ExtentCommand so the move can be undone; getExecute() returns an action
                // that is invoked at once.
                new ExtentCommand(Model, new GeographicExtent()
                {
                    MinLongitude = imageLHSGPS,
                    MaxLongitude = imageLHSGPS + (Extent.Width),
                    MinLatitude = imageBottomGPS,
                    MaxLatitude = imageTopGPS
                }).getExecute().Invoke();
            }
            else if (CalibrationPoints.Count == 2)
            {
                var calibrationPointLHS = CalibrationPoints[0];
                var calibrationPointRHS = CalibrationPoints[1];

                //Distance in GPS coordinates between two calibration points.
                double distGPSLongitude = Math.Abs(calibrationPointLHS.GPSPosition.X - calibrationPointRHS.GPSPosition.X);
                double distGPSLatitude = Math.Abs(calibrationPointLHS.GPSPosition.Y - calibrationPointRHS.GPSPosition.Y);

                //Distance in pixels between two calibration points.
                double distPixelX = Math.Abs(calibrationPointLHS.PixelPosition.X - calibrationPointRHS.PixelPosition.X);
                double distPixelY = Math.Abs(calibrationPointLHS.PixelPosition.Y - calibrationPointRHS.PixelPosition.Y);

                //Scale the GPS distances up to the size of the whole image.
                double gpsPixelWidth = distGPSLongitude * (refPixelWidth / distPixelX);
                // Example: 0.002 degrees over 200 px in a 1000 px tall image gives 0.002 * 5 =
                // 0.01 degrees of height.
                double gpsPixelHeight = distGPSLatitude * (refPixelHeight / distPixelY);

                //From this we can approximate where the LHS of the image sits:
                double ratioAlongWidthOfImage = calibrationPointLHS.PixelPosition.X / refPixelWidth;
                double ratioAlongHeightOfImage = calibrationPointLHS.PixelPosition.Y / refPixelHeight;

                //Approximate the left and top of the background image using the scale:
                double imageWidthGPS = calibrationPointLHS.GPSPosition.X - gpsPixelWidth * ratioAlongWidthOfImage;
                double imageTopGPS = calibrationPointLHS.GPSPosition.Y + gpsPixelHeight * ratioAlongHeightOfImage;

                //Update the GPS location of the background image.
                new ExtentCommand(Model,
                   new GeographicExtent()
                   {
                       MinLongitude = imageWidthGPS,
                       MaxLongitude = imageWidthGPS + gpsPixelWidth,
                       MinLatitude = imageTopGPS - gpsPixelHeight,
                       MaxLatitude = imageTopGPS
                   }).getExecute().Invoke();
            }
        }

        #endregion


        /// <summary>
        /// Gets or sets the name of the model.
        /// </summary>
        /// <value>
        /// The name of the model.
        /// </value>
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

        /// <summary>
        /// This Extent property just redirects back to this type's representative model.
        /// </summary>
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

        /// <summary>
        /// This <see cref="LorroZo.Models.BackgroundImage"/> that represents this <see cref="BackgroundImageViewModel"/>.
        /// </summary>
        public BackgroundImage Model { get => model; set => model = value; }

        public GeoPlotterVisualProvider VisualProvider { get => visualProvider; set => visualProvider = value; }

        public override string ImageSource => "/Graphics/Nav_Calibration.png";

        public IEnumerable<object> ProvideMenuItems()
        {
            var toReturn = new List<object>();

            toReturn.AddRange(UndoManager.CreateMenuItems());

            return toReturn;

        }
    }
}

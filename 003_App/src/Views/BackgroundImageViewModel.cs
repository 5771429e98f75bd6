/*
 * Shows a header and body text control, and a view model that puts a georeferenced background
 * image on a geo plotter, where it can be calibrated and waypoints can be dropped on it. The
 * constructor builds an asset set with the image's visual controller and hands it to a
 * GeoPlotterVisualProvider. A waypoint layer shares that provider's selection manager, and the
 * provider's pin-drop and calibrate events are wired to waypoint creation and to a calibration
 * popup. Calibration points collect in a list of at most two; each new point recomputes the
 * model's extent and re-centres the view on it. Delete, Undo and Redo go through a CommandSink,
 * and undo/redo use one lazily created manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.ViewModels;
using LorroZo;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.Models;

namespace Views
{
    public sealed partial class HeaderBodyView : UserControl
    {
        /// <summary>
        /// Both properties default to an empty string, so the Loaded handler never copies null into
        /// the text blocks unless null is set explicitly.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(StringTable.Lookup(303878599), typeof(string), typeof(HeaderBodyView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty BodyProperty = DependencyProperty.Register(StringTable.Lookup(303878608), typeof(string), typeof(HeaderBodyView), new PropertyMetadata(string.Empty));

        public HeaderBodyView()
        {
            this.InitializeComponent();
            // The text blocks are filled once, on Loaded; this handler does not copy values set
            // after that.
            this.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                this.headerText.Text = this.Header;
                this.bodyText.Text = this.Body;
            };
        }

        public string Header
        {
            get
            {
                return base.GetValue(HeaderBodyView.HeaderProperty) as string;
            }
            set
            {
                base.SetValue(HeaderBodyView.HeaderProperty, value);
            }
        }

        public string Body
        {
            get
            {
                return base.GetValue(HeaderBodyView.BodyProperty) as string;
            }
            set
            {
                base.SetValue(HeaderBodyView.BodyProperty, value);
            }
        }

    }
    public sealed partial class BackgroundImageViewModel : ViewModelBase3, IMenuProvider, IVisualProviderHost
    {
        /// <summary>
        /// Holds the visual controllers the plotter draws. The image controller is flagged as the
        /// extent provider, and the waypoint layer adds its own assets to the same set.
        /// </summary>
        private AssetCollectionSet assets;

        private WaypointLayerViewModel waypointLayer;

        private readonly CommandSink commandSink;

        private UndoRedoManager undoManager;

        private CalibrationPopup calibratePopup;

        private BackgroundImageViewModel.CalibrationMode calibrateMode;

        /// <summary>
        /// Created on first read through CalibrationPoints; AddCalibrationPoint keeps it at no more
        /// than two entries.
        /// </summary>
        private List<ControlPoint> calibrationPoints;

        private BackgroundImage model;

        private GeoPlotterVisualProvider visualProvider;

        public BackgroundImageViewModel(BackgroundImage model)
        {
            this.Model = model;
            this.assets = new AssetCollectionSet();
            this.assets.Add(50, new BackgroundImageVisualController(this)
            {
                ExtentProvider = true
            });
            BackgroundImage backgroundImage = model;
            Color? selectionColor = default(Color?);
            this.VisualProvider = new GeoPlotterVisualProvider(this.assets, true, 2, false, selectionColor, true, false)
            {
                ShowCalibrate = !backgroundImage.Tiled,
                ShowDropPin = true
            };
            this.VisualProvider.ContextMenuGenerator = new AssetContextMenuGenerator(this);
            // The waypoint layer is given the provider's selection manager, so waypoints selected
            // on the plotter are the ones DeleteSelection removes.
            this.waypointLayer = new WaypointLayerViewModel(this.assets, 100, this.VisualProvider.SelectionManager, false);
            // Dropping a pin on the plotter asks the waypoint manager for a new waypoint.
            this.VisualProvider.GeoPlotterVisualPinDropped += new ItemEventHandler(this.WaypointViewModelManager.OnNewWaypointRequested);
            model.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            // Each calibrate request opens a new popup anchored at the clicked location.
            this.VisualProvider.GeoPlotterVisualCalibrate += new ResultEventHandler(delegate (object sender, MapPointEventArgs e)
            {
                this.CalibratePopupViewModel = new CalibrationPopup(this, e.Location);
                var optionalLocation = e.OptionalLocation;
                // When a geographic position is known, the popup is pre-filled with latitude from
                // Y and longitude from X.
                if (optionalLocation != null)
                {
                    this.CalibratePopupViewModel.Latitude = optionalLocation.GetValueOrDefault().Y;
                    this.CalibratePopupViewModel.Longitude = e.OptionalLocation.GetValueOrDefault().X;
                }
                this.CalibratePopupViewModel.IsOpen = true;
            });
            this.commandSink = new CommandSink();
            this.CommandSink.Register(ApplicationCommands.Delete, (object parameter) => this.CanDelete(), new Action<object>(this.ExecuteDelete));
            this.CommandSink.Register(ApplicationCommands.Undo, new Predicate<object>(this.CanUndo), new Action<object>(this.ExecuteUndo));
            this.CommandSink.Register(ApplicationCommands.Redo, new Predicate<object>(this.CanRedo), new Action<object>(this.ExecuteRedo));
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get
            {
                return this.waypointLayer;
            }
        }

        public CommandSink CommandSink
        {
            get
            {
                return this.commandSink;
            }
        }

        public UndoRedoManager UndoManager
        {
            get
            {
                // Built on first use around the undo manager from
                // WaypointLayerViewModel.GetUndoManager(); the undo/redo commands and the menu
                // items use this same instance.
                return this.undoManager ?? (this.undoManager = new UndoRedoManager(WaypointLayerViewModel.GetUndoManager()));
            }
        }

        /// <summary>
        /// Returns true for a single selected asset, or for a selected-asset list with at least one
        /// entry. A null list counts as nothing selected.
        /// </summary>
        bool CanDelete()
        {
            bool flag = this.VisualProvider.SelectionManager.SelectedAsset != null;
            int? num;
            if (!flag)
            {
                var list = this.VisualProvider.SelectionManager.GetSelectedAssets();
                num = ((list != null) ? new int?(list.Count) : null);
                int num2 = 0;
                flag = (num.GetValueOrDefault() > num2 & num != null);
            }
            return flag;
        }

        /// <summary>
        /// Passes only the selected waypoints to the waypoint manager for deletion.
        /// </summary>
        void DeleteSelection()
        {
            this.WaypointViewModelManager.DeleteWaypoints(this.VisualProvider.SelectionManager.GetSelectedWaypoints());
        }

        public CalibrationPopup CalibratePopupViewModel
        {
            get
            {
                return this.calibratePopup;
            }
            set
            {
                this.calibratePopup = value;
                OnPropertyChanged(StringTable.Lookup(303858849));
            }
        }

        /// <summary>
        /// Re-raises, under the same name, only three of the model's property names. Bindings to
        /// the pass-through properties then refresh when the model changes.
        /// </summary>
        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringTable.Lookup(303940424) || e.PropertyName == StringTable.Lookup(303955362) || e.PropertyName == StringTable.Lookup(303955331))
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        public double Opacity
        {
            get
            {
                return this.Model.Opacity;
            }
            set
            {
                this.Model.Opacity = value;
            }
        }

        public BackgroundImageViewModel.CalibrationMode CalibrateMode
        {
            get
            {
                return this.calibrateMode;
            }
            // Raises all three notifications on every assignment, even when the mode is unchanged.
            set
            {
                this.calibrateMode = value;
                OnPropertyChanged(StringTable.Lookup(303859011));
                OnPropertyChanged(StringTable.Lookup(303884653));
                OnPropertyChanged(StringTable.Lookup(303884572));
            }
        }

        public bool DragCalibrating
        {
            get
            {
                return this.CalibrateMode == BackgroundImageViewModel.CalibrationMode.Drag;
            }
            // True clears any gathered points and enters drag mode. False returns to None whatever
            // the current mode is, point mode included.
            set
            {
                bool flag = value;
                if (flag)
                {
                    this.CalibrationPoints.Clear();
                    this.CalibrateMode = BackgroundImageViewModel.CalibrationMode.Drag;
                    return;
                }
                this.CalibrateMode = BackgroundImageViewModel.CalibrationMode.None;
            }
        }

        public bool PointCalibrating
        {
            get
            {
                return this.CalibrateMode == BackgroundImageViewModel.CalibrationMode.Point;
            }
            // True from any other mode clears the points and enters point mode. False, or true
            // while already in point mode, sets the mode to None.
            set
            {
                bool flag = value && this.CalibrateMode != BackgroundImageViewModel.CalibrationMode.Point;
                if (flag)
                {
                    this.CalibrationPoints.Clear();
                    this.CalibrateMode = BackgroundImageViewModel.CalibrationMode.Point;
                    return;
                }
                this.CalibrateMode = BackgroundImageViewModel.CalibrationMode.None;
            }
        }

        public List<ControlPoint> CalibrationPoints
        {
            get
            {
                bool flag = this.calibrationPoints == null;
                if (flag)
                {
                    this.calibrationPoints = new List<ControlPoint>();
                }
                return this.calibrationPoints;
            }
        }

        /// <summary>
        /// A third point starts a new set: once two points are held, the list is cleared before the
        /// new point goes in. The extent is recomputed at once, and the plotter is then asked to
        /// show the updated extent.
        /// </summary>
        public void AddCalibrationPoint(ControlPoint point)
        {
            this.CalibrateMode = BackgroundImageViewModel.CalibrationMode.Point;
            bool flag = this.CalibrationPoints.Count >= 2;
            if (flag)
            {
                this.CalibrationPoints.Clear();
            }
            this.CalibrationPoints.Add(point);
            this.ApplyCalibration();
            this.VisualProvider.DesiredExtent = this.Extent;
        }

        /// <summary>
        /// Keeps the image's pixel size and moves or resizes its geographic extent to match the
        /// control points. Pixel Y grows downward from the top edge, which is why latitude is added
        /// to reach the top.
        /// </summary>
        void ApplyCalibration()
        {
            double pixelHeight = (double)this.Model.PixelHeight;
            double pixelWidth = (double)this.Model.PixelWidth;
            // One point keeps the current width and height and only shifts the extent. Example: a
            // 1000x500 px image spanning 2° by 1°, pinned at pixel (250,100) to GPS (10,50), gives
            // relX 0.25 and relY 0.2. That makes minLongitude 9.5 and maxLatitude 50.2, so
            // longitude runs 9.5..11.5 and latitude 49.2..50.2.
            bool flag = this.CalibrationPoints.Count == 1;
            if (flag)
            {
                ControlPoint point = this.CalibrationPoints[0];
                double relX = point.PixelPosition.X / pixelWidth;
                double relY = point.PixelPosition.Y / pixelHeight;
                double minLongitude = point.GPSPosition.X - this.Model.Extent.Width * relX;
                double maxLatitude = point.GPSPosition.Y + this.Model.Extent.Height * relY;
                // Builds an editor for the model with the new extent and invokes the delegate
                // returned by getExecute at once.
                new ExtentImageEditor(this.Model, new GeographicExtent
                {
                    MinLongitude = minLongitude,
                    MaxLongitude = minLongitude + this.Model.Extent.Width,
                    MinLatitude = maxLatitude - this.Model.Extent.Height,
                    MaxLatitude = maxLatitude
                }).getExecute()();
            }
            else
            {
                // Two points set the scale as well as the position. The differences are absolute,
                // so the order the points were added does not change the scale.
                bool flag2 = this.CalibrationPoints.Count == 2;
                if (flag2)
                {
                    ControlPoint first = this.CalibrationPoints.First<ControlPoint>();
                    ControlPoint last = this.CalibrationPoints.Last<ControlPoint>();
                    double gpsDiffX = Math.Abs(first.GPSPosition.X - last.GPSPosition.X);
                    double gpsDiffY = Math.Abs(first.GPSPosition.Y - last.GPSPosition.Y);
                    double pixelDiffX = Math.Abs(first.PixelPosition.X - last.PixelPosition.X);
                    double pixelDiffY = Math.Abs(first.PixelPosition.Y - last.PixelPosition.Y);
                    // Scales the GPS span between the points up to the whole image. Example: a
                    // 1000x500 px image with points at pixel (100,100)/GPS (10,50) and pixel
                    // (300,200)/GPS (12,49) gives width 2*(1000/200)=10 and height 1*(500/100)=5.
                    double width = gpsDiffX * (pixelWidth / pixelDiffX);
                    double height = gpsDiffY * (pixelHeight / pixelDiffY);
                    double relX = first.PixelPosition.X / pixelWidth;
                    double relY = first.PixelPosition.Y / pixelHeight;
                    // Anchors the extent on the first point. Continuing the example: minLongitude
                    // = 10-10*0.1 = 9 and maxLatitude = 50+5*0.2 = 51, so the extent is 9..19 by
                    // 46..51, and the second point lands at 9+10*0.3 = 12, 51-5*0.4 = 49.
                    double minLongitude = first.GPSPosition.X - width * relX;
                    double maxLatitude = first.GPSPosition.Y + height * relY;
                    new ExtentImageEditor(this.Model, new GeographicExtent
                    {
                        MinLongitude = minLongitude,
                        MaxLongitude = minLongitude + width,
                        MinLatitude = maxLatitude - height,
                        MaxLatitude = maxLatitude
                    }).getExecute()();
                }
            }
        }

        public override string Name
        {
            get
            {
                return this.Model.Name;
            }
            set
            {
                this.Model.Name = value;
            }
        }

        public GeographicExtent Extent
        {
            get
            {
                return this.Model.Extent;
            }
            set
            {
                this.Model.Extent = value;
            }
        }

        public BackgroundImage Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
            }
        }

        public GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return this.visualProvider;
            }
            set
            {
                this.visualProvider = value;
            }
        }

        public override string ImageSource
        {
            get
            {
                return StringTable.Lookup(303899511);
            }
        }

        /// <summary>
        /// Offers only the undo manager's menu items.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            List<object> list = new List<object>();
            list.AddRange(this.UndoManager.CreateMenuItems());
            return list;
        }

        /// <summary>
        /// The command parameter is ignored; the current selection decides what is deleted.
        /// </summary>
        void ExecuteDelete(object parameter)
        {
            this.DeleteSelection();
        }

        /// <summary>
        /// Undo and redo availability come straight from the shared undo manager.
        /// </summary>
        bool CanUndo(object parameter)
        {
            return this.UndoManager.CanUndo();
        }

        void ExecuteUndo(object parameter)
        {
            this.UndoManager.Undo();
        }

        bool CanRedo(object parameter)
        {
            return this.UndoManager.CanRedo();
        }

        void ExecuteRedo(object parameter)
        {
            this.UndoManager.Redo();
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.ViewModels;
using Point = System.Windows.Point;

namespace LorroZo.UserControls
{
    /// <summary>
    /// What a map surface shows: the drawings of its layers in z-order (the asset layers of the set
    /// and the layers added here), the zoom and selection boxes, the mouse tool, and the extents the
    /// surface wants, shows and renders. Mouse input arrives in geographic coordinates (longitude X,
    /// latitude Y) and goes out as the plotter events.
    /// </summary>
    public sealed class GeoPlotterVisualProvider : ViewModelBase2, IVisualProvider, IMenuProvider
    {
        private readonly AssetCollectionSet _assetCollections;
        private readonly SortedDictionary<int, List<IVisualProvider>> _visualLayers = new SortedDictionary<int, List<IVisualProvider>>();
        private readonly WeakEventListener<EventArgs> _settingsListener;
        private MapViewModel _backgroundMap;
        private readonly List<IVisualComponent> _components = new List<IVisualComponent>();
        private readonly Stack<eVisualPlotterMouseMode> _mouseModes = new Stack<eVisualPlotterMouseMode>();
        private readonly Dictionary<object, DispatcherTimer> _timers = new Dictionary<object, DispatcherTimer>();
        private readonly ExtentBoxVisual _boxVisual;
        private readonly RulerVisual _ruler = new RulerVisual();
        private readonly AssetSelectionManager _selectionManager;
        private ContextMenuGenerator _contextMenuGenerator;
        private eVisualPlotterMouseMode _mouseMode;
        private GeographicExtent _desiredExtent;
        private GeographicExtent _renderExtent;
        private GeographicExtent _zoomBox;
        private GeographicExtent _selectionBox;
        private Point? _mousePosition;
        private bool _showCrop;
        private bool _showDraw;
        private bool _showGenerateMap;
        private bool _showDataPanel;
        private bool _showBoatPosition;
        private bool _showCalibrate;
        private bool _showDropPin;
        private bool _showMeasureHeight;
        private bool _showBackgroundMap;
        private bool _keepBoatInView;
        private bool _drawEnabled = true;

        public event DoubleEventHandler GeoPlotterVisualZoomChanged;
        public event DeviceEventHandler GeoPlotterVisualCenterView;
        public event ItemEventHandler GeoPlotterVisualPinDropped;
        public event ExtentEventHandler GeoPlotterVisualSelectionComplete;
        public event OptionEventHandler GeoPlotterVisualSelectionChanged;
        public event ResultEventHandler GeoPlotterVisualCalibrate;

        // Delegate fields rather than events: the layer editor tests them for null before
        // detaching.
        public StatusEventHandler GeoPlotterVisualMouseDown;
        public StatusEventHandler GeoPlotterVisualMouseUp;
        public StatusEventHandler GeoPlotterVisualMouseMoved;
        public EventHandler GeoPlotterVisualMouseLeave;

        /// <summary>
        /// A selectable provider owns a selection manager, which follows the region boxes; a
        /// provider for rendering only has none.
        /// </summary>
        public GeoPlotterVisualProvider(AssetCollectionSet assetCollections, bool selectable, int selectionThickness, bool fillSelection, Color? selectionColour, bool showBackgroundMap = true, bool showBoatPosition = false)
        {
            _assetCollections = assetCollections;
            _showBackgroundMap = showBackgroundMap;
            _showBoatPosition = showBoatPosition;
            _boxVisual = new ExtentBoxVisual(this, selectionThickness, fillSelection, selectionColour ?? Colors.DodgerBlue);
            if (selectable)
            {
                _selectionManager = new AssetSelectionManager();
                GeoPlotterVisualSelectionChanged += _selectionManager.HandleExtentChanged;
                GeoPlotterVisualSelectionComplete += _selectionManager.HandleExtentSelected;
            }
            _assetCollections.VisualComponentsChangedEvent += OnLayerComponentsChanged;
            _assetCollections.VisualComponentItemChangedEvent += OnLayerItemChanged;
            _assetCollections.PropertyChanged += OnLayerPropertyChanged;
            // Held in a field: the hub keeps its listeners weakly.
            _settingsListener = new WeakEventListener<EventArgs>((s, e) => UpdateBackgroundMap());
            GlobalEventHub.Register2(_settingsListener);
            UpdateBackgroundMap();
            GenerateVisualComponents();
        }

        /// <summary>
        /// The online map of the default map source lies under every layer while this map shows a
        /// background map and the "Show background map" setting is on.
        /// </summary>
        private void UpdateBackgroundMap()
        {
            bool show = _showBackgroundMap && SettingsStore.ShowBackgroundMap;
            if (show && _backgroundMap == null)
            {
                _backgroundMap = new MapViewModel();
                AddVisualLayer(int.MinValue, _backgroundMap);
            }
            else if (!show && _backgroundMap != null)
            {
                RemoveVisualLayer(_backgroundMap);
                _backgroundMap = null;
            }
        }

        public GeoPlotterVisualProvider(AssetCollectionSet assetCollections, bool selectable, bool showBackgroundMap = true)
            : this(assetCollections, selectable, 2, false, null, showBackgroundMap)
        {
        }

        public AssetSelectionManager SelectionManager => _selectionManager;

        public ContextMenuGenerator ContextMenuGenerator
        {
            get { return _contextMenuGenerator; }
            set
            {
                _contextMenuGenerator = value;
                if (value != null)
                    value.SelectionManager = _selectionManager;
            }
        }

        #region Layers and components

        public void AddVisualLayer(int zOrder, IVisualProvider layer)
        {
            List<IVisualProvider> layers;
            if (!_visualLayers.TryGetValue(zOrder, out layers))
            {
                layers = new List<IVisualProvider>();
                _visualLayers.Add(zOrder, layers);
            }
            layers.Add(layer);
            layer.VisualComponentsChangedEvent += OnLayerComponentsChanged;
            layer.VisualComponentItemChangedEvent += OnLayerItemChanged;
            layer.PropertyChanged += OnLayerPropertyChanged;
            GenerateVisualComponents();
        }

        public void RemoveVisualLayer(IVisualProvider layer)
        {
            foreach (var pair in _visualLayers)
            {
                if (pair.Value.Remove(layer))
                {
                    if (pair.Value.Count == 0)
                        _visualLayers.Remove(pair.Key);
                    break;
                }
            }
            layer.VisualComponentsChangedEvent -= OnLayerComponentsChanged;
            layer.VisualComponentItemChangedEvent -= OnLayerItemChanged;
            layer.PropertyChanged -= OnLayerPropertyChanged;
            GenerateVisualComponents();
        }

        /// <summary>
        /// The layers of both kinds by z-order; at an equal key the asset layers come first. An
        /// asset layer is drawn through the drawings of its items.
        /// </summary>
        private IEnumerable<IVisualProvider> LayersInZOrder()
        {
            var keys = new SortedSet<int>(_visualLayers.Keys);
            keys.UnionWith(_assetCollections.AssetCollections.Keys);
            foreach (int key in keys)
            {
                List<VisualAssetLayerBase> assetLayers;
                if (_assetCollections.AssetCollections.TryGetValue(key, out assetLayers))
                {
                    foreach (var layer in assetLayers)
                        yield return _assetCollections.DrawingsOf(layer);
                }
                List<IVisualProvider> visualLayers;
                if (_visualLayers.TryGetValue(key, out visualLayers))
                {
                    foreach (var layer in visualLayers)
                        yield return layer;
                }
            }
        }

        /// <summary>
        /// Collects the drawings again, bottom layer first; the region box goes on top.
        /// </summary>
        public void GenerateVisualComponents()
        {
            var removed = new List<IVisualComponent>(_components);
            _components.Clear();
            foreach (var layer in LayersInZOrder())
            {
                for (int i = 0; i < layer.VisualComponentCount; i++)
                    _components.Add(layer.GetVisualComponent(i));
            }
            _components.Add(_boxVisual);
            _components.Add(_ruler);
            // Only the real differences go out: the surface adds the added and then removes the removed.
            VisualComponentsChangedEvent?.Invoke(this, new AssetsChangedEventArgs(_components.Except(removed).ToList(), removed.Except(_components).ToList()));
        }

        private void OnLayerComponentsChanged(object sender, AssetsChangedEventArgs args)
        {
            GenerateVisualComponents();
        }

        private void OnLayerItemChanged(object sender, AssetListEventArgs args)
        {
            VisualComponentItemChangedEvent?.Invoke(this, args);
        }

        /// <summary>
        /// A new extent of an extent-giving layer (or of the asset layers) is a new extent of the map.
        /// </summary>
        private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Extent" && ((IVisualProvider)sender).ExtentProvider)
                OnPropertyChanged("Extent");
        }

        public int VisualComponentCount => _components.Count;

        public IVisualComponent GetVisualComponent(int index)
        {
            return _components[index];
        }

        /// <summary>
        /// The top-most drawing of an item under the position (longitude X, latitude Y), or null.
        /// </summary>
        public DrawingVisualComponentAsset FindComponent(Point position)
        {
            for (int i = _components.Count - 1; i >= 0; i--)
            {
                var component = _components[i] as DrawingVisualComponentAsset;
                if (component != null && component.MouseOver(position) != null)
                    return component;
            }
            return null;
        }

        /// <summary>
        /// The drawing that stands for the item, or null.
        /// </summary>
        public DrawingVisualComponentAsset FindComponent(SelectableItem asset)
        {
            return _components.OfType<DrawingVisualComponentAsset>().FirstOrDefault(c => ReferenceEquals(c.GetModel(), asset));
        }

        /// <summary>
        /// Moves a layer drawing up, under the region box and the ruler: to the top of the layer
        /// drawings, or one place. It keeps that place until the drawings are collected again.
        /// </summary>
        public void BringForward(IVisualComponent component, bool toFront)
        {
            int index = _components.IndexOf(component);
            int top = _components.Count - 3;
            if (index < 0 || index >= top)
                return;
            _components.RemoveAt(index);
            _components.Insert(toFront ? top : index + 1, component);
            RefreshDrawings();
        }

        /// <summary>
        /// Asks the surface to draw every component again.
        /// </summary>
        public void RefreshDrawings()
        {
            VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs((ICollection<IVisualComponent>)null));
        }

        public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }

        public VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }

        #endregion

        #region Extents

        public bool ExtentProvider => true;

        /// <summary>
        /// The union of the extents of the layers flagged as extent providers, or null.
        /// </summary>
        public GeographicExtent Extent
        {
            get
            {
                IEnumerable<IGeographicExtentProvider> providers = _assetCollections.AssetCollections.Values.SelectMany(l => l).Where(l => l.ExtentProvider).Cast<IGeographicExtentProvider>()
                    .Concat(_visualLayers.Values.SelectMany(l => l).Where(l => l.ExtentProvider));
                GeographicExtent extent = null;
                foreach (var provider in providers)
                {
                    if (provider.Extent != null)
                        extent = extent == null ? provider.Extent.Clone() : extent.Union(provider.Extent);
                }
                return extent;
            }
        }

        /// <summary>
        /// The extent the surface is asked to move to.
        /// </summary>
        public GeographicExtent DesiredExtent
        {
            get { return _desiredExtent; }
            set { _desiredExtent = value; OnPropertyChanged("DesiredExtent"); }
        }

        /// <summary>
        /// The extent last set on the surface, so it reopens where it was left.
        /// </summary>
        public GeographicExtent DisplayedExtent { get; set; }

        /// <summary>
        /// The extent the surface draws now, animation frames included.
        /// </summary>
        public GeographicExtent RenderExtent
        {
            get { return _renderExtent; }
            set { _renderExtent = value; OnPropertyChanged("RenderExtent"); }
        }

        public Size RenderSize { get; set; }

        public void center_on_position(double latitude, double longitude)
        {
            var args = new DeviceArgs();
            args.SetLatitude(latitude);
            args.SetLongitude(longitude);
            GeoPlotterVisualCenterView?.Invoke(this, args);
        }

        #endregion

        #region Boxes

        public GeographicExtent ZoomBox
        {
            get { return _zoomBox; }
            set { _zoomBox = value; OnBoxChanged(); }
        }

        /// <summary>
        /// The line the ruler tool measures.
        /// </summary>
        public RulerVisual VisualLayerRuler => _ruler;

        public GeographicExtent SelectionBox
        {
            get { return _selectionBox; }
            set { _selectionBox = value; OnBoxChanged(); }
        }

        private void OnBoxChanged()
        {
            VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs(_boxVisual));
        }

        /// <summary>
        /// A region being dragged out: the selection follows it.
        /// </summary>
        public void DragRegion(GeographicExtent region)
        {
            SelectionBox = region;
            GeoPlotterVisualSelectionChanged?.Invoke(this, new ExtentChangedEventArgs { extent = region });
        }

        /// <summary>
        /// A finished region: the selection is made from it.
        /// </summary>
        public void BoxSelect(GeographicExtent region)
        {
            SelectionBox = region;
            GeoPlotterVisualSelectionComplete?.Invoke(this, new ExtentChangedEventArgs { extent = region });
        }

        #endregion

        #region Mouse

        public eVisualPlotterMouseMode VisualPlotterMouseMode
        {
            get { return _mouseMode; }
            set
            {
                _mouseMode = value;
                ZoomBox = null;
                SelectionBox = null;
                OnPropertyChanged("VisualPlotterMouseMode");
            }
        }

        public void PushMouseMode(eVisualPlotterMouseMode mode)
        {
            _mouseModes.Push(VisualPlotterMouseMode);
            VisualPlotterMouseMode = mode;
        }

        /// <summary>
        /// Returns to the mode before the last push; with none pushed, to Select.
        /// </summary>
        public void PopMouseMode()
        {
            VisualPlotterMouseMode = _mouseModes.Count > 0 ? _mouseModes.Pop() : eVisualPlotterMouseMode.Select;
        }

        public Point? MousePosition
        {
            get { return _mousePosition; }
            set { _mousePosition = value; OnPropertyChanged("MousePosition"); }
        }

        public void DropPin(double longitude, double latitude)
        {
            GeoPlotterVisualPinDropped?.Invoke(this, new DepthRangeEventArgs { StartValue = latitude, EndValue = longitude });
        }

        public void Calibrate(Point location, Point? clicked)
        {
            GeoPlotterVisualCalibrate?.Invoke(this, new MapPointEventArgs { Location = location, OptionalLocation = clicked });
        }

        public void MouseDown(double longitude, double latitude)
        {
            GeoPlotterVisualMouseDown?.Invoke(this, MouseArgs(longitude, latitude, false));
        }

        public void MouseMove(double longitude, double latitude, bool captured)
        {
            GeoPlotterVisualMouseMoved?.Invoke(this, MouseArgs(longitude, latitude, captured));
        }

        public void FinishMouse(double longitude, double latitude)
        {
            GeoPlotterVisualMouseUp?.Invoke(this, MouseArgs(longitude, latitude, false));
        }

        /// <summary>
        /// The position goes as a point and again as latitude (scale) and longitude (rotation); the
        /// tool is the item under it.
        /// </summary>
        private ViewportEventArgs MouseArgs(double longitude, double latitude, bool captured)
        {
            Point position = new Point(longitude, latitude);
            return new ViewportEventArgs
            {
                position = position,
                scale = latitude,
                rotation = longitude,
                handled = captured,
                tool = FindComponent(position)?.GetModel()
            };
        }

        /// <summary>
        /// Raises the mouse-leave event once the delay has passed, unless the token is removed
        /// before.
        /// </summary>
        public void AddTimer(int milliseconds, object token)
        {
            RemoveTimer(token);
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                RemoveTimer(token);
                GeoPlotterVisualMouseLeave?.Invoke(this, EventArgs.Empty);
            };
            _timers.Add(token, timer);
            timer.Start();
        }

        public void RemoveTimer(object token)
        {
            DispatcherTimer timer;
            if (_timers.TryGetValue(token, out timer))
            {
                timer.Stop();
                _timers.Remove(token);
            }
        }

        #endregion

        #region Panels and flags

        public bool ShowCrop { get { return _showCrop; } set { _showCrop = value; OnPropertyChanged("ShowCrop"); } }

        public bool ShowDraw { get { return _showDraw; } set { _showDraw = value; OnPropertyChanged("ShowDraw"); } }

        public bool ShowGenerateMap { get { return _showGenerateMap; } set { _showGenerateMap = value; OnPropertyChanged("ShowGenerateMap"); } }

        public bool ShowDataPanel { get { return _showDataPanel; } set { _showDataPanel = value; OnPropertyChanged("ShowDataPanel"); } }

        public bool ShowBoatPosition { get { return _showBoatPosition; } set { _showBoatPosition = value; OnPropertyChanged("ShowBoatPosition"); } }

        public bool ShowCalibrate { get { return _showCalibrate; } set { _showCalibrate = value; OnPropertyChanged("ShowCalibrate"); } }

        public bool ShowDropPin { get { return _showDropPin; } set { _showDropPin = value; OnPropertyChanged("ShowDropPin"); } }

        public bool ShowMeasureHeight { get { return _showMeasureHeight; } set { _showMeasureHeight = value; OnPropertyChanged("ShowMeasureHeight"); } }

        public bool ShowBackgroundMap { get { return _showBackgroundMap; } set { _showBackgroundMap = value; UpdateBackgroundMap(); OnPropertyChanged("ShowBackgroundMap"); } }

        public bool KeepBoatInView { get { return _keepBoatInView; } set { _keepBoatInView = value; OnPropertyChanged("KeepBoatInView"); } }

        public bool DrawEnabled { get { return _drawEnabled; } set { _drawEnabled = value; OnPropertyChanged("DrawEnabled"); } }

        #endregion

        /// <summary>
        /// The edit items of the map: cut, copy, paste and delete of the selection.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems()
        {
            return new List<object>
            {
                new MenuItem { Command = ApplicationCommands.Cut },
                new MenuItem { Command = ApplicationCommands.Copy },
                new MenuItem { Command = ApplicationCommands.Paste },
                new MenuItem { Command = ApplicationCommands.Delete },
            };
        }

        /// <summary>
        /// Draws the measured line between two positions (longitude X, latitude Y) with its length
        /// in metres.
        /// </summary>
        public sealed class RulerVisual : IVisualComponent
        {
            private static readonly Pen LinePen = CreatePen();
            private Point? _start;
            private Point? _end;
            private App.Commands.PanelControl _surface;

            private static Pen CreatePen()
            {
                var pen = new Pen(Brushes.OrangeRed, 2);
                pen.Freeze();
                return pen;
            }

            public void SetUserPoints(Point? start, Point? end)
            {
                _start = start;
                _end = end;
                if (_surface != null)
                    Render(_surface);
            }

            public override void Render(App.Commands.PanelControl context)
            {
                _surface = context;
                using (DrawingContext dc = RenderOpen())
                {
                    if (!_start.HasValue || !_end.HasValue)
                        return;
                    Point? a = context.GeoToScreen(_start.Value.X, _start.Value.Y);
                    Point? b = context.GeoToScreen(_end.Value.X, _end.Value.Y);
                    if (!a.HasValue || !b.HasValue)
                        return;
                    dc.DrawLine(LinePen, a.Value, b.Value);
                    double metres = LorroZo.Utils.GPSCoordinate.distance_point_to_point_metres(_start.Value.Y, _start.Value.X, _end.Value.Y, _end.Value.X);
                    var label = new FormattedText(string.Format("{0:0} m", metres), System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black);
                    dc.DrawText(label, new Point(b.Value.X + 6, b.Value.Y - label.Height));
                }
            }
        }

        /// <summary>
        /// Draws the zoom box, else the selection box, as a rectangle on the surface.
        /// </summary>
        private sealed class ExtentBoxVisual : IVisualComponent
        {
            private readonly GeoPlotterVisualProvider _owner;
            private readonly Pen _pen;
            private readonly Brush _fill;

            public ExtentBoxVisual(GeoPlotterVisualProvider owner, int thickness, bool fill, Color colour)
            {
                _owner = owner;
                _pen = new Pen(new SolidColorBrush(colour), thickness);
                _pen.Freeze();
                _fill = fill ? new SolidColorBrush(Color.FromArgb(64, colour.R, colour.G, colour.B)) : null;
                _fill?.Freeze();
            }

            public override void Render(App.Commands.PanelControl context)
            {
                GeographicExtent box = _owner.ZoomBox ?? _owner.SelectionBox;
                using (DrawingContext dc = RenderOpen())
                {
                    if (box == null)
                        return;
                    Point? topLeft = context.GeoToScreen(box.MinLongitude, box.MaxLatitude);
                    Point? bottomRight = context.GeoToScreen(box.MaxLongitude, box.MinLatitude);
                    if (topLeft.HasValue && bottomRight.HasValue)
                        dc.DrawRectangle(_fill, _pen, new Rect(topLeft.Value, bottomRight.Value));
                }
            }
        }
    }
}

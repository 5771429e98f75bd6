/*
 * Draws a Mercator map of the visual components that a provider object, taken from the
 * DataContext, supplies, and turns mouse, wheel and keyboard input into panning, zooming,
 * selection, ruler, pin, calibration and drag actions. The requested view lives in the
 * TargetExtent dependency property, and each change to it invalidates rendering. OnRender widens
 * that extent to the control's aspect ratio through ComputeViewExtent, stores it with ApplyExtent
 * and asks every component to render itself. The stored on-screen extent and its projected corners
 * drive GeoToScreen and ScreenToGeo, which both the input handlers and the components use.
 * Provider property changes start eased extent animations, and xScale and yScale, refreshed on
 * each render, turn pixel drags into degree offsets.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LorroZo.Models;
using LorroZo.Utils;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.ViewModels;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using GeographicExtent = LorroZo.Core.Geo.Geometry.GeographicExtent;

namespace App.Commands
{
    /// <summary>
    /// A map display surface that hosts the plotted visual components of a <see cref="LorroZo.UserControls.GeoPlotterVisualProvider"/>.
    /// </summary>
    public sealed class PanelControl : FrameworkElement
    {
        #region Private Variables

        /// <summary>
        /// Child visuals parented to this element. OnVisualsChanged adds and removes them as the
        /// provider reports asset changes, and a DataContext change clears them.
        /// </summary>
        private VisualCollection visuals;
        /// <summary>
        /// These three listeners are registered with the weak event managers in
        /// ViewDataContextChanged, and are removed there before the provider is replaced.
        /// </summary>
        private readonly WeakEventListener<AssetsChangedEventArgs> visualsChangedHandler;
        private readonly WeakEventListener<AssetListEventArgs> componentsChangedHandler;
        private readonly WeakEventListener<PropertyChangedEventArgs> propertyChangedHandler;
        /// <summary>
        /// Extent that successive zoom steps build on. Zoom and the wheel handler start from it
        /// when it is set and from TargetExtent otherwise. ApplyExtentToTarget, ApplyZoomExtent and
        /// OnAnimationComplete reset it to null.
        /// </summary>
        private GeographicExtent _anim;
        /// <summary>
        /// Destination held while the zoom-out leg of a two-leg animation runs. The zoom-in leg
        /// animates to it and then clears it.
        /// </summary>
        private GeographicExtent _finalExtent;
        /// <summary>
        /// Token for the 2500 ms provider timer started when the mouse leaves. It is kept so that
        /// re-entering the control, or switching provider, can cancel the timer.
        /// </summary>
        private HoverDelayToken _lastContextMenuTimer;
        /// <summary>
        /// Degrees per on-screen pixel horizontally, set by ComputeViewExtent. For example, 90
        /// degrees shown across 400 fitted pixels gives 0.225. Pan and the drag code multiply pixel
        /// deltas by this value and by yScale.
        /// </summary>
        private double xScale;
        private double yScale;
        /// <summary>
        /// Cached on-screen extent, padding included, set by ApplyExtent. CurrentExtent computes it
        /// on demand while it is null.
        /// </summary>
        private GeographicExtent _currentExtent;
        /// <summary>
        /// Component under the pointer, found by hit testing in OnMouseMove. It drives selection,
        /// the context menu, calibration and dragging.
        /// </summary>
        private DrawingVisualComponentAsset hover;
        /// <summary>
        /// Most recent overlay-type component seen in OnComponentsChanged.
        /// </summary>
        private DrawingVisualComponentAsset _overlayElement;
        /// <summary>
        /// Component being dragged while the mouse is captured. A left button release ends the drag
        /// and clears this field.
        /// </summary>
        private DrawingVisualComponentAsset PointString;
        /// <summary>
        /// Geographic position (X longitude, Y latitude) where the current drag started. Drag
        /// offsets are measured from it.
        /// </summary>
        private Point MouseLastDown;
        public bool IsAnimating;
        /// <summary>
        /// Screen point where a pan started. While it has a value, a captured mouse move pans.
        /// </summary>
        private Point? MoveStart;
        /// <summary>
        /// Snapshot of TargetExtent taken when a pan starts. Each move offsets this snapshot rather
        /// than the running extent, so small rounding errors do not build up over a long drag.
        /// </summary>
        private GeographicExtent _anim2;
        /// <summary>
        /// Geographic drag-start corners for region select, zoom box and ruler. While the mouse is
        /// captured, the first one that has a value decides what a move does.
        /// </summary>
        private Point? selectStart;
        private Point? zoomStart;
        private Point? rulerStart;
        /// <summary>
        /// Set by a double click in Select mode, so that the following left release opens the
        /// selected asset for editing.
        /// </summary>
        private bool IsOverSelected;
        private LorroZo.UserControls.GeoPlotterVisualProvider visualProvider;
        /// <summary>
        /// Blank pixels left when the target extent is fitted to the control's aspect ratio. Both
        /// paddings are rewritten on every ComputeViewExtent call.
        /// </summary>
        private double verticalPadding;
        private double horizontalPadding;
        /// <summary>
        /// Projected corners of the current extent. ProjectedMin holds the projected minimum
        /// longitude and maximum latitude (the top-left corner). ProjectedMax holds the maximum
        /// longitude and minimum latitude (the bottom-right corner). Both are null while no extent
        /// is known.
        /// </summary>
        public Point? ProjectedMin;
        public Point? ProjectedMax;
        /// <summary>
        /// Reused hit-test buffer that AddHitResult fills during OnMouseMove.
        /// </summary>
        private List<DrawingVisualComponentAsset> GeoList = new List<DrawingVisualComponentAsset>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PanelControl"/> class.
        /// </summary>
        public PanelControl()
        {
            // Wires the input handlers. DataContextChanged is what attaches the control to a
            // provider, so nothing draws until a provider arrives as the DataContext.
            DataContextChanged += ViewDataContextChanged;
            MouseLeave += OnMouseLeave;
            MouseEnter += OnMouseEnter;
            MouseMove += OnMouseMove;
            MouseLeftButtonDown += OnPointLeftDown;
            MouseLeftButtonUp += OnPointLeftUp;
            MouseRightButtonDown += OnMouseRightButtonDown;
            // Registered with handledEventsToo set to true, so middle-button panning starts and
            // ends even when another handler has already marked the mouse event handled.
            AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnPreviewMouseDown), true);
            AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnPreviewMouseUp), true);
            KeyDown += DownKey;
            // The press below takes keyboard focus only on a focusable element.
            Focusable = true;
            MouseWheel += OnMouseWheel;
            // Creating the collection with this element as parent makes every visual added to it a
            // child of the control.
            this.visuals = new VisualCollection(this);
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;

            visualsChangedHandler = new WeakEventListener<AssetsChangedEventArgs>(OnVisualsChanged);
            componentsChangedHandler = new WeakEventListener<AssetListEventArgs>(OnComponentsChanged);
            propertyChangedHandler = new WeakEventListener<PropertyChangedEventArgs>(VisualProviderPropertyChanged);
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Reuses Panel's Background property. OnRender fills the whole render area with this brush
        /// before the components draw.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = Panel.BackgroundProperty.AddOwner(typeof(PanelControl));

        /// <summary>
        /// Every change, including each frame of a running GeographicExtentAnimation, calls
        /// OnTargetExtentChanged and so redraws the map.
        /// </summary>
        public static DependencyProperty TargetExtentProperty = DependencyProperty.Register(StringTable.Lookup(1109251152), typeof(GeographicExtent), typeof(PanelControl), new UIPropertyMetadata(null, OnTargetExtentChanged));

        /// <summary>
        /// Gets or sets the extent the view is showing or animating towards.
        /// </summary>
        public GeographicExtent TargetExtent
        {
            get { return (GeographicExtent)GetValue(TargetExtentProperty); }
            set
            {
                // The value set here is the base value. While an animation runs, the animation
                // supplies the effective value, and the provider's DisplayedExtent already holds
                // the destination.
                SetValue(TargetExtentProperty, value);
                if (VisualProvider != null)
                {
                    VisualProvider.DisplayedExtent = value;
                }
            }
        }

        private static void OnTargetExtentChanged(DependencyObject c, DependencyPropertyChangedEventArgs d)
        {
            PanelControl panel = c as PanelControl;
            if (panel != null)
            {
                // Only invalidates. The new view extent is computed during the next OnRender.
                panel.RefreshVisual();
            }
        }

        /// <summary>
        /// Invalidates the rendering of the control.
        /// </summary>
        public void RefreshVisual()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets the brush that fills the background.
        /// </summary>
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets the provider of the plotted visual components.
        /// </summary>
        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider
        {
            get { return visualProvider; }
            internal set { visualProvider = value; }
        }

        #endregion

        #region Private Methods

        #region Properties Changed and Context Menu
        /// <summary>
        /// Clears visuals and hover state and detaches every subscription from the previous
        /// provider, cancelling any pending leave timer. It then attaches to the new provider and
        /// picks the first extent it has, checking DisplayedExtent, then DesiredExtent, then
        /// Extent.
        /// </summary>
        private void ViewDataContextChanged(object c, DependencyPropertyChangedEventArgs d)
        {
            this.visuals.Clear();
            hover = null;
            _overlayElement = null;
            if (VisualProvider != null)
            {
                if (_lastContextMenuTimer != null)
                {
                    VisualProvider.RemoveTimer(_lastContextMenuTimer);
                    _lastContextMenuTimer = null;
                }
                // An empty property name subscribes to all property changes of the provider, so it
                // must be removed with the same name.
                PropertyChangedEventManager.RemoveListener(VisualProvider, propertyChangedHandler, string.Empty);
                SubscriptionHelper.Unsubscribe(VisualProvider, componentsChangedHandler);
                VisualComponentsChangedWeakManager.RemoveListener(VisualProvider, visualsChangedHandler);
                VisualProvider.GeoPlotterVisualZoomChanged -= Zoom;
                VisualProvider.GeoPlotterVisualCenterView -= CenterView;
            }

            // Any DataContext that is not a provider yields null and leaves the control detached
            // and blank.
            VisualProvider = d.NewValue as LorroZo.UserControls.GeoPlotterVisualProvider;

            if (VisualProvider != null)
            {
                PropertyChangedEventManager.AddListener(VisualProvider, propertyChangedHandler, string.Empty);
                SubscriptionHelper.Subscribe(VisualProvider, componentsChangedHandler);
                VisualComponentsChangedWeakManager.AddListener(VisualProvider, visualsChangedHandler);
                VisualProvider.GeoPlotterVisualZoomChanged += Zoom;
                VisualProvider.GeoPlotterVisualCenterView += CenterView;

                if (VisualProvider.DisplayedExtent != null)
                {
                    // DisplayedExtent is assigned without cloning, while the other two sources are
                    // cloned before use.
                    TargetExtent = VisualProvider.DisplayedExtent;
                }
                else if (VisualProvider.DesiredExtent != null)
                {
                    TargetExtent = VisualProvider.DesiredExtent.Clone();
                }
                else if (VisualProvider.Extent != null)
                {
                    TargetExtent = VisualProvider.Extent.Clone();
                }
                else
                {
                    // A map with no extent yet shows the world, which is not kept as its displayed
                    // extent, so the first extent of its assets still frames it.
                    SetValue(TargetExtentProperty, new GeographicExtent(-180, -75, 180, 80));
                }
                // Asks the provider to rebuild its drawings for the new control before the first
                // render.
                VisualProvider.RefreshDrawings();
                this.InvalidateVisual();
            }
        }

        private void VisualProviderPropertyChanged(object c, PropertyChangedEventArgs d)
        {
            // A new DesiredExtent is animated toward. When it does not overlap the current view,
            // the move takes two legs: a 450 ms zoom out to the union of both extents, then a 350
            // ms zoom in to the target. Otherwise a single 350 ms ease-out animation is used.
            if (d.PropertyName == "DesiredExtent")
            {
                if (VisualProvider.DesiredExtent != null && !VisualProvider.DesiredExtent.Overlaps(CurrentExtent()))
                {
                    //Zoom out to show both extents, then zoom in on the new one
                    GeographicExtent union = VisualProvider.DesiredExtent.Union(CurrentExtent());
                    // FillBehavior.Stop drops the animated value when the animation ends, so the
                    // base value set right after BeginAnimation becomes the effective extent.
                    var zoomOutAnimation = new GeographicExtentAnimation
                    {
                        From = TargetExtent.Clone(),
                        To = union,
                        Duration = TimeSpan.FromMilliseconds(450),
                        FillBehavior = FillBehavior.Stop
                    };
                    zoomOutAnimation.SetEasingFunction(new QuarticEase() { EasingMode = EasingMode.EaseOut });
                    // Cloned so that later changes to the provider's DesiredExtent do not alter
                    // the destination of the zoom-in leg.
                    _finalExtent = VisualProvider.DesiredExtent.Clone();
                    // The zoom-in leg starts from TargetExtent as it reads when the zoom-out ends,
                    // which is the union base value set below.
                    zoomOutAnimation.Completed += (sender, args) =>
                    {
                        var zoomInAnimation = new GeographicExtentAnimation
                        {
                            From = TargetExtent.Clone(),
                            To = _finalExtent,
                            Duration = TimeSpan.FromMilliseconds(350),
                            FillBehavior = FillBehavior.Stop
                        };
                        zoomInAnimation.SetEasingFunction(new QuarticEase() { EasingMode = EasingMode.EaseInOut });
                        // Only the zoom-in leg clears IsAnimating, so the flag stays true across
                        // both legs.
                        zoomInAnimation.Completed += OnAnimationComplete;
                        // Compose hands off from whatever animation is still running, so the
                        // extent does not jump.
                        BeginAnimation(TargetExtentProperty, zoomInAnimation, HandoffBehavior.Compose);
                        _finalExtent = null;
                        TargetExtent = VisualProvider.DesiredExtent.Clone();
                    };

                    // While set, IsAnimating suspends hover hit testing and the start of new zoom
                    // boxes.
                    IsAnimating = true;
                    BeginAnimation(TargetExtentProperty, zoomOutAnimation, HandoffBehavior.Compose);
                    // The union becomes the base value that the zoom-in leg later starts from.
                    TargetExtent = union.Clone();
                    return;
                }

                //Set up animation
                var extentAnimation = new GeographicExtentAnimation
                {
                    From = TargetExtent.Clone(),
                    To = VisualProvider.DesiredExtent.Clone(),
                    Duration = TimeSpan.FromMilliseconds(350),
                    FillBehavior = FillBehavior.Stop
                };
                extentAnimation.SetEasingFunction(new ExponentialEase() { EasingMode = EasingMode.EaseOut });
                extentAnimation.Completed += OnAnimationComplete;

                //Start animation
                IsAnimating = true;
                BeginAnimation(TargetExtentProperty, extentAnimation, HandoffBehavior.Compose);
                // The destination is written as the base value, so the view stays there once the
                // animation stops, and the provider's DisplayedExtent is updated at the same time.
                TargetExtent = VisualProvider.DesiredExtent.Clone();
            }
            else if (d.PropertyName == "Extent" && VisualProvider.DisplayedExtent == null && VisualProvider.Extent != null)
            {
                TargetExtent = VisualProvider.Extent.Clone();
            }
            else if (d.PropertyName == "VisualPlotterMouseMode")
            {
                // Leaving the region modes clears any drawn selection box, and leaving Ruler mode
                // clears the ruler's points, so stale overlays do not stay on screen.
                if (VisualProvider.VisualPlotterMouseMode != eVisualPlotterMouseMode.RegionSelect &&
                    VisualProvider.VisualPlotterMouseMode != eVisualPlotterMouseMode.DefineMap)
                {
                    ClearSelectionRegionBox();
                }

                if (VisualProvider.VisualPlotterMouseMode != eVisualPlotterMouseMode.Ruler)
                {
                    rulerStart = null;
                    VisualProvider.VisualLayerRuler.SetUserPoints(null, null);
                }

                // Each mode's cursor comes from an application resource that is a FrameworkElement
                // carrying the cursor. Modes without a case, such as Select, fall back to the
                // default cursor.
                switch (VisualProvider.VisualPlotterMouseMode)
                {
                    case eVisualPlotterMouseMode.Move:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorHand"]).Cursor;
                        break;

                    case eVisualPlotterMouseMode.DropPin:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorPin"]).Cursor;
                        break;

                    case eVisualPlotterMouseMode.Ruler:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorRuler"]).Cursor;
                        break;

                    case eVisualPlotterMouseMode.Zoom:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorMagnifier"]).Cursor;
                        break;

                    case eVisualPlotterMouseMode.RegionSelect:
                    case eVisualPlotterMouseMode.DefineMap:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorCrosshairs"]).Cursor;
                        break;

                    case eVisualPlotterMouseMode.Calibrate:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorCalibrate"]).Cursor;
                        break;
                    case eVisualPlotterMouseMode.Draw:
                        Cursor = ((FrameworkElement)Application.Current.Resources["CursorPen"]).Cursor;
                        break;
                    default:
                        Cursor = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a change of the provider's plotted components.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        public void OnComponentsChanged(object c, AssetListEventArgs d)
        {
            // A null asset list means a full refresh, so every provider component renders again.
            if (d.GetAssets() == null)
            {
                for (int i = 0; i < VisualProvider.VisualComponentCount; i++)
                {
                    VisualProvider.GetVisualComponent(i).Render(this);
                }
                return;
            }

            foreach (IVisualComponent component in d.GetAssets())
            {
                // Remembers the latest overlay component. The reference check skips reassigning
                // the same object.
                if (component is DrawingVisualComponentAsset && (component as DrawingVisualComponentAsset).GetComponentType() == DrawingVisualComponentAsset.ComponentType.Overlay && !ReferenceEquals(_overlayElement, component))
                {
                    _overlayElement = component as DrawingVisualComponentAsset;
                }
                component.Render(this);
            }
        }

        /// <summary>
        /// Adds and removes visuals as the provider's visual collection changes.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        public void OnVisualsChanged(object c, AssetsChangedEventArgs d)
        {
            if (d.GetAddedAssets() != null)
            {
                foreach (IVisualComponent component in d.GetAddedAssets())
                {
                    try
                    {
                        // If the visual cannot be added, for example because it already has a
                        // parent, the exception is dropped and the component is still rendered.
                        visuals.Add((Visual)component);
                    }
                    catch (Exception)
                    {
                    }
                    component.Render(this);
                }
            }

            if (d.GetRemovedAssets() != null)
            {
                foreach (IVisualComponent component in d.GetRemovedAssets())
                {
                    // Removing a visual also unparents it from this element.
                    visuals.Remove((Visual)component);
                }
            }
        }
        #endregion
        #region Detect Events
        /// <summary>
        /// Handles the MouseEnter event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Returning before the leave timer fires cancels it.
            if (_lastContextMenuTimer!=null)
            {
                VisualProvider.RemoveTimer(_lastContextMenuTimer);
                _lastContextMenuTimer = null;
            }
        }

        /// <summary>
        /// Handles the MouseLeave event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The timer is registered with the provider, which decides what happens when it
            // expires.
            _lastContextMenuTimer = new HoverDelayToken();
            VisualProvider.AddTimer(2500, _lastContextMenuTimer);
        }

        /// <summary>
        /// Keyboard zoom and pan. Holding Ctrl doubles both steps. For example, plain plus passes a
        /// step of 1.25, which Zoom turns into a factor of 1/1.3125, about 0.76 of the current
        /// size. Ctrl plus minus passes -1.5, which grows the extent by 37.5 percent.
        /// </summary>
        private void DownKey(object sender, KeyboardEventArgs e)
        {
            int mult = 1;
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                mult = 2;
            }

            double zoomStep = (1.0 + (0.25 * mult));
            if (e.KeyboardDevice.IsKeyDown(Key.Add) || e.KeyboardDevice.IsKeyDown(Key.OemPlus))
            {
                Zoom(new Point(CurrentExtent().Center.Longitude, CurrentExtent().Center.Latitude), zoomStep);
            }
            else if (e.KeyboardDevice.IsKeyDown(Key.Subtract) || e.KeyboardDevice.IsKeyDown(Key.OemMinus))
            {
                Zoom(new Point(CurrentExtent().Center.Longitude, CurrentExtent().Center.Latitude), -1 * zoomStep);
            }

            // Arrow keys give 15-pixel steps that Pan converts with xScale and yScale. Left passes
            // a positive longitude delta, which Pan subtracts, so the view moves west. Up raises
            // latitudes, so the view moves north.
            double deltaLon = 0;
            double deltaLat = 0;
            if (e.KeyboardDevice.IsKeyDown(Key.Left))
            {
                deltaLon = 15;
            }
            else if (e.KeyboardDevice.IsKeyDown(Key.Right))
            {
                deltaLon = -15;
            }

            if (e.KeyboardDevice.IsKeyDown(Key.Up))
            {
                deltaLat = 15;
            }

            if (e.KeyboardDevice.IsKeyDown(Key.Down))
            {
                deltaLat = -15;
            }

            if ((deltaLon != 0) || (deltaLat != 0))
            {
                Pan(deltaLon * mult, deltaLat * mult);
            }

            // Every key press is marked handled, including keys this method does not use.
            e.Handled = true;
        }

        #endregion
        #region Zooming, Panning and Animation

        /// <summary>
        /// Scales an extent by a factor about a fixed point, keeping the result within the map limits.
        /// </summary>
        /// <param name="extent"></param>
        /// <param name="zoomfactor"></param>
        /// <param name="p"></param>
        /// <returns>The scaled extent.</returns>
        public static GeographicExtent ZoomExtentAbout(GeographicExtent extent, double zoomfactor, Point p)
        {
            // A degenerate extent is returned unchanged, because the ratios below would divide by
            // zero.
            if (extent.Width == 0 || extent.Height == 0)
            {
                return extent;
            }

            // The growth is split by where p sits inside the extent, so p keeps its relative
            // position. Example: longitudes 0 to 100, factor 0.8, p.X 25 gives growX -20 and
            // ratioX 0.25, so the new extent is 5 to 85 and p is still a quarter of the way
            // across.
            double growX = extent.Width * zoomfactor - extent.Width;
            double ratioX = (p.X - extent.MinLongitude) / extent.Width;
            double growY = extent.Height * zoomfactor - extent.Height;
            double ratioY = (p.Y - extent.MinLatitude) / extent.Height;

            GeographicExtent result = new GeographicExtent();
            result.MinLongitude = extent.MinLongitude - growX * ratioX;
            result.MaxLongitude = extent.MaxLongitude + growX * (1 - ratioX);
            result.MinLatitude = extent.MinLatitude - growY * ratioY;
            result.MaxLatitude = extent.MaxLatitude + growY * (1 - ratioY);

            //Cap off extents
            if (result.Width > 360)
            {
                result.MinLongitude = -180;
                result.MaxLongitude = 180;
            }

            if (result.Height > 155)
            {
                result.MinLatitude = -75;
                result.MaxLatitude = 80;
            }

            // An extent that crosses an edge is shifted back inside without changing its size.
            // Example: longitudes 170 to 200 become 150 to 180.
            if (result.MaxLongitude > 180)
            {
                result.MinLongitude -= result.MaxLongitude - 180;
                result.MaxLongitude = 180;
            }
            else if (result.MinLongitude < -180)
            {
                result.MaxLongitude += -180 - result.MinLongitude;
                result.MinLongitude = -180;
            }

            if (result.MaxLatitude > 80)
            {
                result.MinLatitude -= result.MaxLatitude - 80;
                result.MaxLatitude = 80;
            }
            else if (result.MinLatitude < -75)
            {
                result.MaxLatitude += -75 - result.MinLatitude;
                result.MinLatitude = -75;
            }

            return result;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Find the click point
            Point? p = ScreenToGeo(e.GetPosition(this));
            if (p != null)
            {
                // A negative delta (wheel turned toward the user) zooms out by 1.25, anything else
                // zooms in by 0.8. Zooming about the geographic point under the cursor keeps that
                // point fixed on screen.
                double zoomfactor = (e.Delta < 0) ? 1.25 : 0.8;
                if (_anim != null)
                {
                    _anim = ZoomExtentAbout(_anim, zoomfactor, p.Value);
                }
                else
                {
                    _anim = ZoomExtentAbout(TargetExtent, zoomfactor, p.Value);
                }

                ApplyExtentToTarget(_anim);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Zooms the view about a point; positive steps zoom in, negative steps zoom out.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="zoomfactor"></param>
        private void Zoom(Point p, double zoomfactor)
        {
            // The magnitude sets the step and the sign sets the direction. A step of 2 gives 1.5,
            // which zooms out when negative or becomes 1/1.5 and zooms in when positive.
            double zfactor = (1.0 + (0.25 * Math.Abs(zoomfactor)));

            if (zoomfactor > 0)
            {
                zfactor = 1 / zfactor;
            }

            if (_anim != null)
            {
                _anim = ZoomExtentAbout(_anim, zfactor, p);
            }
            else
            {
                _anim = ZoomExtentAbout(TargetExtent, zfactor, p);
            }

            ApplyZoomExtent(_anim);
        }

        private void Pan(double deltaLon, double deltaLat)
        {
            // Each check shrinks the delta so that the moved edge lands exactly on its limit.
            // Example: MinLatitude -70, yScale 0.5 and deltaLat -20 would reach -80, so deltaLat
            // becomes -10 and the edge lands on -75.
            if (CurrentExtent().MinLatitude + (deltaLat * yScale) < -75)
            {
                deltaLat = (-75 - CurrentExtent().MinLatitude) / yScale;
            }

            if (CurrentExtent().MaxLatitude + (deltaLat * yScale) > 80)
            {
                deltaLat = (80 - CurrentExtent().MaxLatitude) / yScale;
            }

            if (CurrentExtent().MinLongitude - (deltaLon * xScale) < -180)
            {
                deltaLon = (CurrentExtent().MinLongitude + 180) / xScale;
            }

            if (CurrentExtent().MaxLongitude - (deltaLon * xScale) > 180)
            {
                deltaLon = (CurrentExtent().MaxLongitude - 180) / xScale;
            }

            // Built from the on-screen extent, padding included, and assigned without animation,
            // so the jump shows immediately.
            GeographicExtent newExtent = new GeographicExtent();
            newExtent.MinLongitude = CurrentExtent().MinLongitude - (deltaLon * xScale);
            newExtent.MaxLongitude = CurrentExtent().MaxLongitude - (deltaLon * xScale);
            newExtent.MinLatitude = CurrentExtent().MinLatitude + (deltaLat * yScale);
            newExtent.MaxLatitude = CurrentExtent().MaxLatitude + (deltaLat * yScale);

            TargetExtent = newExtent;
        }

        /// <summary>
        /// Handles the provider's zoom request by zooming about the center of the view.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="zoomfactor"></param>
        private void Zoom(object c, double zoomfactor)
        {
            // Provider zoom requests always zoom about the center of the on-screen extent.
            Zoom(new Point(CurrentExtent().Center.Longitude, CurrentExtent().Center.Latitude), zoomfactor);
        }

        /// <summary>
        /// Handles the provider's request to center the view on a position.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void CenterView(object c, DeviceArgs d)
        {
            if (TargetExtent != null)
            {
                // Keeps the current width and height and centers them on the device position. The
                // move is skipped entirely when either corner falls outside the valid coordinate
                // range.
                double deltaH = TargetExtent.Width;
                double deltaV = TargetExtent.Height;
                GeographicExtent newExtent = new GeographicExtent();
                newExtent.MinLatitude = d.GetLatitude() - (deltaV / 2);
                newExtent.MaxLatitude = d.GetLatitude() + (deltaV / 2);
                newExtent.MinLongitude = d.GetLongitude() - (deltaH / 2);
                newExtent.MaxLongitude = d.GetLongitude() + (deltaH / 2);
                if (GPSCoordinate.CoordinatesWithinRange(newExtent.MinLatitude, newExtent.MinLongitude) &&
                    GPSCoordinate.CoordinatesWithinRange(newExtent.MaxLatitude, newExtent.MaxLongitude))
                {
                    TargetExtent = newExtent.Clone();
                }
            }
        }

        /// <summary>
        /// Handles the Animation Complete event.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnAnimationComplete(object c, EventArgs d)
        {
            //Unblock the control
            IsAnimating = false;
            // Clearing _anim makes the next zoom start from the settled TargetExtent.
            _anim = null;
        }

        /// <summary>
        /// Sets the current selection region box to null.
        /// </summary>
        private void ClearSelectionRegionBox()
        {
            if (VisualProvider.SelectionBox != null)
            {
                VisualProvider.SelectionBox = null;
            }
        }
        #endregion
        #region Mouse Events
        /// <summary>
        /// Handles the MouseUp event, including already handled ones.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnPreviewMouseUp(object c, MouseButtonEventArgs d)
        {
            // A middle release ends a pan in every mouse mode.
            if (d.ChangedButton == MouseButton.Middle)
            {
                ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
                MoveStart = null;
                _anim2 = null;
            }
        }

        /// <summary>
        /// Handles the MouseDown event, including already handled ones.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnPreviewMouseDown(object c, MouseButtonEventArgs d)
        {
            // Each press takes keyboard focus, so arrows and plus/minus keys then reach DownKey.
            Keyboard.Focus(this);
            if (d.ChangedButton == MouseButton.Middle)
            {
                // A middle press starts a pan in any mode. Capturing the mouse keeps move events
                // arriving while the pointer is outside the control.
                CaptureMouse();
                Mouse.OverrideCursor = ((FrameworkElement)Application.Current.Resources["CursorClosedHand"]).Cursor;
                MoveStart = d.GetPosition(this);
                _anim2 = TargetExtent.Clone();
            }
        }

        /// <summary>
        /// Handles the MouseRightButtonDown event.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnMouseRightButtonDown(object c, MouseButtonEventArgs d)
        {
            if (TargetExtent != null)
            {
                // Right-clicking empty space clears the selection. Right-clicking a hovered
                // component that is not a point cloud selects its model. The context menu is
                // rebuilt from the generator on every right press.
                if (hover == null && VisualProvider.SelectionManager != null)
                {
                    VisualProvider.SelectionManager.SelectAsset(null, false, true);
                }

                if (hover != null && hover.GetComponentType() != DrawingVisualComponentAsset.ComponentType.PointCloud)
                {
                    if (VisualProvider.SelectionManager != null)
                        VisualProvider.SelectionManager.SelectAsset(hover.GetModel(), false, true);
                }
                if (VisualProvider.ContextMenuGenerator != null)
                    ContextMenu = VisualProvider.ContextMenuGenerator.CreateContextMenu();
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnPointLeftUp(object c, MouseButtonEventArgs d)
        {
            if (TargetExtent != null)
            {
                // Capture and the override cursor are released for every mode before the
                // mode-specific finish.
                ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
                Point? p = ScreenToGeo(d.GetPosition(this));
                switch (VisualProvider.VisualPlotterMouseMode)
                {
                    case eVisualPlotterMouseMode.Move:
                        MoveStart = null;
                        _anim2 = null;
                        break;

                    case eVisualPlotterMouseMode.RegionSelect:
                    case eVisualPlotterMouseMode.DefineMap:
                        if (selectStart.HasValue && p.HasValue)
                        {
                            // The two corners are ordered so the box is valid in any drag
                            // direction. Example: start (10, 50) and end (-5, 40) give longitudes
                            // -5 to 10 and latitudes 40 to 50.
                            VisualProvider.BoxSelect(new GeographicExtent(Math.Min(selectStart.Value.X, p.Value.X),
                                Math.Min(selectStart.Value.Y, p.Value.Y),
                                Math.Max(selectStart.Value.X, p.Value.X),
                                Math.Max(selectStart.Value.Y, p.Value.Y)));
                            selectStart = null;
                        }
                        break;

                    case eVisualPlotterMouseMode.Select:

                        // Only a release that follows a double click opens the selected asset for
                        // editing, and the flag is reset either way.
                        if (IsOverSelected && VisualProvider.SelectionManager.SelectedAsset != null)
                            VisualProvider.SelectionManager.SelectedAsset.Edit();
                        IsOverSelected = false;
                        break;

                    case eVisualPlotterMouseMode.Zoom:

                        zoomStart = null;
                        //Animate the map extents to the value of the Zoom box
                        if (VisualProvider.ZoomBox != null && VisualProvider.ZoomBox.Width > 0 && VisualProvider.ZoomBox.Height > 0)
                        {
                            //Cap off extents
                            VisualProvider.ZoomBox.MinLongitude = Math.Max(VisualProvider.ZoomBox.MinLongitude, -180);
                            VisualProvider.ZoomBox.MaxLongitude = Math.Min(VisualProvider.ZoomBox.MaxLongitude, 180);
                            VisualProvider.ZoomBox.MinLatitude = Math.Max(VisualProvider.ZoomBox.MinLatitude, -75);
                            VisualProvider.ZoomBox.MaxLatitude = Math.Min(VisualProvider.ZoomBox.MaxLatitude, 80);

                            var gpsMapExtentAnimation = new GeographicExtentAnimation
                            {
                                From = TargetExtent.Clone(),
                                To = VisualProvider.ZoomBox.Clone(),
                                Duration = TimeSpan.FromMilliseconds(350),
                                FillBehavior = FillBehavior.Stop
                            };
                            gpsMapExtentAnimation.SetEasingFunction(new ExponentialEase() { EasingMode = EasingMode.EaseOut });
                            gpsMapExtentAnimation.Completed += OnAnimationComplete;

                            IsAnimating = true;
                            BeginAnimation(TargetExtentProperty, gpsMapExtentAnimation, HandoffBehavior.Compose);
                            TargetExtent = VisualProvider.ZoomBox;
                        }
                        // The provider's zoom box is cleared on every release, whether or not it
                        // was applied.
                        VisualProvider.ZoomBox = null;
                        break;
                }

                // Ends any component drag that OnMouseMove started.
                if (PointString != null)
                {
                    PointString.DragEnd();
                    PointString = null;
                }

                if (p.HasValue)
                {
                    // The provider receives the release position only when it maps to a geographic
                    // point.
                    VisualProvider.FinishMouse(p.Value.X, p.Value.Y);
                }
            }
        }
        #region Zoom
        /// <summary>
        /// Sets the target extent from a mouse wheel zoom.
        /// </summary>
        /// <param name="extent"></param>
        private void ApplyExtentToTarget(GeographicExtent extent)
        {
            // _anim is cleared as soon as the extent is applied, so the next wheel step starts
            // from TargetExtent.
            TargetExtent = extent;
            _anim = null;
        }

        /// <summary>
        /// Sets the target extent from a keyboard or provider zoom.
        /// </summary>
        /// <param name="extent"></param>
        private void ApplyZoomExtent(GeographicExtent extent)
        {
            TargetExtent = extent;
            _anim = null;
        }
        #endregion
        /// <summary>
        /// Handles the MouseLeftButtonDown event.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnPointLeftDown(object c, MouseButtonEventArgs d)
        {
            // Each mode begins its gesture here. Most capture the mouse so that moves and the
            // release come back to this control, and the provider then receives the press
            // position.
            if (TargetExtent != null)
            {
                Point clickedpt = d.GetPosition(this);
                Point? p = ScreenToGeo(clickedpt);

                switch (VisualProvider.VisualPlotterMouseMode)
                {
                    case eVisualPlotterMouseMode.Draw:
                        CaptureMouse();
                        break;
                    case eVisualPlotterMouseMode.Move:
                        CaptureMouse();
                        Mouse.OverrideCursor = ((FrameworkElement)Application.Current.Resources["CursorClosedHand"]).Cursor;
                        MoveStart = clickedpt;
                        _anim2 = TargetExtent.Clone();
                        break;

                    case eVisualPlotterMouseMode.RegionSelect:
                    case eVisualPlotterMouseMode.DefineMap:
                        CaptureMouse();
                        Mouse.OverrideCursor = Cursors.Cross;
                        VisualProvider.SelectionBox = null;
                        // If the press point does not map to a geographic position, selectStart
                        // stays null and the release draws no box.
                        selectStart = p;
                        break;

                    case eVisualPlotterMouseMode.Ruler:
                        CaptureMouse();
                        Mouse.OverrideCursor = Cursors.Cross;
                        rulerStart = ScreenToGeo(clickedpt);
                        VisualProvider.VisualLayerRuler.SetUserPoints(p, null);
                        break;

                    case eVisualPlotterMouseMode.Select:
                        CaptureMouse();
                        // A single click replaces or clears the selection and passes whether Ctrl
                        // is held. A double click only sets IsOverSelected for the release.
                        if (d.ClickCount == 1)
                        {
                            ClearSelectionRegionBox();
                            if (hover != null)
                            {
                                if (VisualProvider.SelectionManager != null)
                                    VisualProvider.SelectionManager.SelectAsset(hover.GetModel(), Keyboard.Modifiers.HasFlag(ModifierKeys.Control), true);
                            }
                            else if (VisualProvider.SelectionManager != null)
                                VisualProvider.SelectionManager.SelectAsset(null, false, true);
                        }
                        else if (d.ClickCount == 2)
                        {
                            IsOverSelected = true;
                        }
                        break;

                    case eVisualPlotterMouseMode.Zoom:
                        CaptureMouse();
                        // The mouse is captured in any case, but a zoom box only starts when no
                        // animation is running.
                        if (!IsAnimating)
                        {
                            Mouse.OverrideCursor = Cursors.Cross;
                            VisualProvider.ZoomBox = null;
                            zoomStart = p;
                        }
                        break;

                    case eVisualPlotterMouseMode.DropPin:
                        ClearSelectionRegionBox();
                        Point? p2 = ScreenToGeo(clickedpt);
                        if (p2.HasValue)
                        {
                            // CoordinatesWithinRange takes latitude first, hence Y before X.
                            if (GPSCoordinate.CoordinatesWithinRange(p2.Value.Y, p2.Value.X))
                            {
                                VisualProvider.DropPin(p2.Value.X, p2.Value.Y);
                            }
                        }
                        break;

                    case eVisualPlotterMouseMode.Calibrate:
                        ClearSelectionRegionBox();
                        if (hover is CalibrationPoint2)
                        {
                            // The press is mapped into the hovered calibration image, and that
                            // image point is paired with the geographic point.
                            Point? p3 = (hover as CalibrationPoint2).MapToImagePoint(clickedpt);
                            if (p3.HasValue)
                                VisualProvider.Calibrate(p3.Value, p);
                        }
                        break;
                }

                if (p.HasValue)
                {
                    // The provider receives every press that maps to a geographic position, after
                    // the mode-specific handling.
                    VisualProvider.MouseDown(p.Value.X, p.Value.Y);
                }
            }
        }
        /// <summary>
        /// Handles the MouseMove event.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        private void OnMouseMove(object c, MouseEventArgs d)
        {
            // Don't do anything if not ready to draw.
            if (TargetExtent != null)
            {
                //Get the position in lat long
                Point? pos = ScreenToGeo(d.GetPosition(this));
                if (VisualProvider != null)
                {
                    // The provider receives the pointer position on each move, including null when
                    // it cannot be mapped.
                    VisualProvider.MousePosition = pos;
                }

                // While this control holds capture, a move does one thing, checked in order: pan,
                // region box, zoom box, ruler, then component drag.
                if (ReferenceEquals(this, Mouse.Captured))
                {
                    double deltaLon, deltaLat;
                    if (MoveStart.HasValue)
                    {
                        //Panning
                        Point curPos = d.GetPosition(this);

                        // Pixel offset from the press. Dragging right lowers longitudes and
                        // dragging down raises latitudes, so the map content follows the pointer.
                        deltaLon = curPos.X - MoveStart.Value.X;
                        deltaLat = curPos.Y - MoveStart.Value.Y;

                        // restrict pan if latitude limits would be exceeded.
                        if (_anim2.MinLatitude + (deltaLat * yScale) < -75)
                        {
                            deltaLat = (-75 - _anim2.MinLatitude) / yScale;
                        }
                        else if (_anim2.MaxLatitude + (deltaLat * yScale) > 80)
                        {
                            deltaLat = (80 - _anim2.MaxLatitude) / yScale;
                        }

                        // restrict pan if longitude limits would be exceeded.
                        if (_anim2.MinLongitude - (deltaLon * xScale) < -180)
                        {
                            deltaLon = (_anim2.MinLongitude + 180) / xScale;
                        }
                        else if (_anim2.MaxLongitude - (deltaLon * xScale) > 180)
                        {
                            deltaLon = (_anim2.MaxLongitude - 180) / xScale;
                        }

                        GeographicExtent tempExtent = new GeographicExtent();
                        tempExtent.MinLongitude = _anim2.MinLongitude - (deltaLon * xScale);
                        tempExtent.MaxLongitude = _anim2.MaxLongitude - (deltaLon * xScale);
                        tempExtent.MinLatitude = _anim2.MinLatitude + (deltaLat * yScale);
                        tempExtent.MaxLatitude = _anim2.MaxLatitude + (deltaLat * yScale);
                        // Assigned without animation, so the view tracks the pointer directly.
                        TargetExtent = tempExtent;
                    }
                    else if (selectStart.HasValue)
                    {
                        if (pos.HasValue)
                        {
                            // The region box is ordered like the release box and only sent to the
                            // provider while dragging. The release commits it with BoxSelect.
                            VisualProvider.DragRegion(new GeographicExtent(Math.Min(selectStart.Value.X, pos.Value.X),
                                Math.Min(selectStart.Value.Y, pos.Value.Y),
                                Math.Max(selectStart.Value.X, pos.Value.X),
                                Math.Max(selectStart.Value.Y, pos.Value.Y)));
                        }
                    }
                    else if (zoomStart.HasValue)
                    {
                        if (pos.HasValue)
                        {
                            // The zoom box is ordered from its corners in any drag direction and
                            // only applied when the button is released.
                            VisualProvider.ZoomBox = new GeographicExtent(
                                Math.Min(zoomStart.Value.X, pos.Value.X),
                                Math.Min(zoomStart.Value.Y, pos.Value.Y),
                                Math.Max(zoomStart.Value.X, pos.Value.X),
                                Math.Max(zoomStart.Value.Y, pos.Value.Y));
                        }
                    }
                    else if (rulerStart.HasValue)
                    {
                        VisualProvider.VisualLayerRuler.SetUserPoints(rulerStart, ScreenToGeo(d.GetPosition(this)));
                    }
                    else
                    {
                        // A drag begins on the first captured move over a hovered component whose
                        // model can be dragged. Offsets are then passed in degrees relative to the
                        // drag start.
                        if (PointString == null && hover != null && hover.GetModel().CanDrag)
                        {
                            PointString = hover;
                            MouseLastDown = pos.Value;
                            PointString.DragStart();
                        }
                        if (PointString != null)
                        {
                            var pos2 = pos.Value;
                            PointString.Dragging(new Point(pos2.X - MouseLastDown.X, pos2.Y - MouseLastDown.Y));
                            // Returning here skips the provider MouseMove call for drag moves.
                            return;
                        }
                    }
                }
                else if (!IsAnimating)
                {
                    // While the context menu is open the hover component stays fixed, so the menu
                    // keeps acting on it.
                    if (ContextMenu != null && ContextMenu.IsOpen)
                    {
                        return;
                    }
                    GeoList.Clear();
                    // Hit tests at the pointer, using FilterHitTest to consider only checkable
                    // components. Hits are collected into GeoList.
                    VisualTreeHelper.HitTest(this, FilterHitTest, AddHitResult, new PointHitTestParameters(d.GetPosition(c as UIElement)));
                    if (GeoList.Count > 0)
                    {
                        // The first hit whose MouseOver returns an item becomes the hover
                        // component, looked up again through the provider. A previous, different
                        // hover component is told the mouse left.
                        foreach (DrawingVisualComponentAsset hit in GeoList)
                        {
                            if (hover != null && hover != hit)
                            {
                                hover.MouseLeave();
                            }
                            if (hit != null)
                            {
                                SelectableItem p2 = hit.MouseOver(ScreenToGeo(d.GetPosition(this)).Value);
                                if (p2 != null)
                                {
                                    hover = VisualProvider.FindComponent(p2);
                                    // Returning early skips clearing the hover and the provider
                                    // MouseMove call.
                                    return;
                                }
                            }
                        }
                    }
                    if (hover != null)
                        hover.MouseLeave();
                    // No hit claimed the pointer, so the old hover is left and cleared.
                    hover = null;
                }

                if (pos.HasValue)
                {
                    // Tells the provider whether the move happened during capture.
                    VisualProvider.MouseMove(pos.Value.X, pos.Value.Y, ReferenceEquals(this, Mouse.Captured));
                }
            }
        }

        public HitTestResultBehavior AddHitResult(HitTestResult result)
        {
            // A hit that is not a component is stored as null, which the hover loop skips.
            GeoList.Add(result.VisualHit as DrawingVisualComponentAsset);
            return HitTestResultBehavior.Continue;
        }

        public HitTestFilterBehavior FilterHitTest(DependencyObject o)
        {
            // ContinueSkipSelf leaves non-checkable visuals out of the results but still tests
            // their children.
            if (o is DrawingVisualComponentAsset && (o as DrawingVisualComponentAsset).IsCheckable())
            {
                return HitTestFilterBehavior.Continue;
            }
            return HitTestFilterBehavior.ContinueSkipSelf;
        }
        #endregion

        #region Rendering and Count and Retrieve Points
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (VisualProvider != null)
            {
                // The provider gets the render size before the extent is computed from it.
                VisualProvider.RenderSize = RenderSize;
            }

            // The view extent is recomputed on every render, so size changes and animation frames
            // both reach the conversions and the provider.
            ApplyExtent(ComputeViewExtent());
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));

            if (VisualProvider != null)
            {
                for (int i = 0; i < VisualProvider.VisualComponentCount; i++)
                {
                    // Components draw after the background fill, in provider order.
                    VisualProvider.GetVisualComponent(i).Render(this);
                }
            }
        }

        /// <summary>
        /// Gets the number of visual children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (VisualProvider != null)
                {
                    // The child count comes from the provider's components, not from the local
                    // visuals collection.
                    return VisualProvider.VisualComponentCount;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Retrieves a visual child at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>The visual child.</returns>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= VisualChildrenCount)
                throw new ArgumentOutOfRangeException(StringTable.Lookup(1109251845));

            // Children are indexed in the provider's component order.
            return VisualProvider.GetVisualComponent(index);
        }

        /// <summary>
        /// Gets the blank screen space in pixels in the vertical direction.
        /// </summary>
        /// <returns>The vertical padding.</returns>
        public double GetVerticalPadding()
        {
            return verticalPadding;
        }

        /// <summary>
        /// Sets the blank screen space in pixels in the vertical direction.
        /// </summary>
        /// <param name="padding"></param>
        private void SetVerticalPadding(double padding)
        {
            verticalPadding = padding;
        }

        /// <summary>
        /// Gets the blank screen space in pixels in the horizontal direction.
        /// </summary>
        /// <returns>The horizontal padding.</returns>
        public double GetHorizontalPadding()
        {
            return horizontalPadding;
        }

        /// <summary>
        /// Sets the blank screen space in pixels in the horizontal direction.
        /// </summary>
        /// <param name="padding"></param>
        private void SetHorizontalPadding(double padding)
        {
            horizontalPadding = padding;
        }

        /// <summary>
        /// Computes the extent shown on screen from the target extent and the aspect ratio of the control.
        /// </summary>
        /// <returns>The view extent, or null when nothing can be shown.</returns>
        public GeographicExtent ComputeViewExtent()
        {
            // Trap for a render height or width of zero
            if (RenderSize.Width == 0 || RenderSize.Height == 0)
            {
                // With no area to draw into, the null result later clears the current extent and
                // projected bounds.
                return null;
            }

            GeographicExtent returnVal = TargetExtent;

            if (returnVal != null)
            {
                // When width or height is zero, use world view extent
                if (returnVal.Width == 0 || returnVal.Height == 0)
                {
                    // A target with zero width or height falls back to the whole map.
                    returnVal = new GeographicExtent { MinLongitude = -180, MaxLongitude = 180, MinLatitude = -75, MaxLatitude = 80 };
                }
            }

            if (returnVal != null)
            {
                // Get the extent values as a double array in radians
                double[] v2 = { GPSCoordinate.DegreesToRadians(returnVal.MinLongitude), GPSCoordinate.DegreesToRadians(returnVal.MaxLatitude),
                                GPSCoordinate.DegreesToRadians(returnVal.MaxLongitude), GPSCoordinate.DegreesToRadians(returnVal.MinLatitude) };

                // Project the requested extent
                MercatorProjection.ProjectMercator(v2, 0, 2);

                // Calculate the aspect ratio of the requested extent
                double aspect = (v2[2] - v2[0]) / (v2[1] - v2[3]);

                // Compare the extent aspect ratio to the aspect ratio of the control
                double aspectview = RenderSize.Width / RenderSize.Height;

                SetHorizontalPadding(0);
                double renderWidth = RenderSize.Width;
                SetVerticalPadding(0);
                double renderHeight = RenderSize.Height;

                // The padding is the amount of screen space in pixels that will be blank in the X or Y direction.
                if (aspectview > aspect)
                {
                    renderWidth = aspect * RenderSize.Height;
                    SetHorizontalPadding(RenderSize.Width - renderWidth);
                }
                else if (aspectview < aspect)
                {
                    renderHeight = RenderSize.Width / aspect;
                    SetVerticalPadding(RenderSize.Height - renderHeight);
                }

                // xscale and yscale convert pixel offsets to degrees when panning.
                xScale = (renderWidth == 0) ? 0 : returnVal.Width / renderWidth;

                // deltaX holds the projected bottom edge and deltaY the projected top edge. delta
                // is projected units per pixel, used to push each edge out by half the vertical
                // padding.
                double deltaX = v2[3];
                double deltaY = v2[1];
                double delta = (deltaY - deltaX) / renderHeight;
                double[] v3 = { v2[0], deltaX - ((GetVerticalPadding() / 2) * delta), v2[0], deltaY + ((GetVerticalPadding() / 2) * delta) };
                // Only the latitude entries of v3 are used after unprojecting. The longitude
                // entries are placeholders.
                MercatorProjection.UnprojectMercator(v3, 0, 2);

                // yScale spreads the target's latitude span evenly over the fitted height, whereas
                // the screen itself is Mercator.
                yScale = (renderHeight == 0) ? 0 : returnVal.Height / renderHeight;

                // return the new set of extents adjusted for blank space around the display
                return new GeographicExtent(returnVal.MinLongitude - (xScale * (GetHorizontalPadding() / 2)),
                    GPSCoordinate.RadiansToDegrees(v3[1]),
                    returnVal.MaxLongitude + (xScale * (GetHorizontalPadding() / 2)),
                    GPSCoordinate.RadiansToDegrees(v3[3]));
            }

            return null;
        }

        /// <summary>
        /// Gets the extent currently shown on screen, computing it when not yet known.
        /// </summary>
        /// <returns>The current extent.</returns>
        public GeographicExtent CurrentExtent()
        {
            // Computed lazily. If the view cannot be computed, the extent stays null and this
            // method tries again on the next call.
            if (_currentExtent == null)
            {
                ApplyExtent(ComputeViewExtent());
            }
            return _currentExtent;
        }

        /// <summary>
        /// Sets the extent shown on screen.
        /// </summary>
        /// <param name="extent"></param>
        public void ApplyExtent(GeographicExtent extent)
        {
            // Stores the extent, refreshes the projected corners that the conversions use, and
            // tells the provider what is shown.
            _currentExtent = extent;
            UpdateProjectedBounds();
            if (VisualProvider != null)
            {
                VisualProvider.RenderExtent = extent;
            }
        }

        private void UpdateProjectedBounds()
        {
            if (_currentExtent == null)
            {
                ProjectedMin = null;
                ProjectedMax = null;
                return;
            }

            // The cached extent is read here, because it is non-null at this point.
            double[] bounds = { GPSCoordinate.DegreesToRadians(CurrentExtent().MinLongitude), GPSCoordinate.DegreesToRadians(CurrentExtent().MaxLatitude),
                                GPSCoordinate.DegreesToRadians(CurrentExtent().MaxLongitude), GPSCoordinate.DegreesToRadians(CurrentExtent().MinLatitude) };
            MercatorProjection.ProjectMercator(bounds, 0, 2);
            ProjectedMin = new Point(bounds[0], bounds[1]);
            ProjectedMax = new Point(bounds[2], bounds[3]);
        }

        /// <summary>
        /// Converts a geographic position to a screen point.
        /// </summary>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        /// <returns>The screen point, or null when it cannot be computed.</returns>
        public Point? GeoToScreen(double longitude, double latitude)
        {
            // Maps linearly in projected space. X runs from ProjectedMin.X to ProjectedMax.X
            // across the width. Y is flipped so the top edge maps to 0 and the bottom edge to the
            // full height.
            if (CurrentExtent() == null || !ProjectedMin.HasValue || !ProjectedMax.HasValue)
            {
                return null;
            }

            double[] projected = { GPSCoordinate.DegreesToRadians(longitude), GPSCoordinate.DegreesToRadians(latitude) };
            MercatorProjection.ProjectMercator(projected, 0, 1);
            Point screen = new Point(
                (projected[0] - ProjectedMin.Value.X) / (ProjectedMax.Value.X - ProjectedMin.Value.X) * RenderSize.Width,
                (1 - (projected[1] - ProjectedMax.Value.Y) / (ProjectedMin.Value.Y - ProjectedMax.Value.Y)) * RenderSize.Height);
            // A degenerate extent makes the division 0/0, which yields NaN and is reported as
            // null.
            if (double.IsNaN(screen.X) || double.IsNaN(screen.Y))
            {
                return null;
            }
            return screen;
        }

        /// <summary>
        /// Converts a geographic position to rounded screen coordinates.
        /// </summary>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>True when the coordinates could be computed.</returns>
        public bool GeoToScreen(double longitude, double latitude, ref int x, ref int y)
        {
            if (CurrentExtent() == null || !ProjectedMin.HasValue || !ProjectedMax.HasValue)
            {
                return false;
            }

            double[] projected = { GPSCoordinate.DegreesToRadians(longitude), GPSCoordinate.DegreesToRadians(latitude) };
            MercatorProjection.ProjectMercator(projected, 0, 1);
            double screenX = (projected[0] - ProjectedMin.Value.X) / (ProjectedMax.Value.X - ProjectedMin.Value.X) * RenderSize.Width;
            double screenY = (1 - (projected[1] - ProjectedMax.Value.Y) / (ProjectedMin.Value.Y - ProjectedMax.Value.Y)) * RenderSize.Height;
            if (double.IsNaN(screenX) || double.IsNaN(screenY))
            {
                return false;
            }
            // Math.Round rounds halves to the nearest even integer.
            x = (int)Math.Round(screenX);
            y = (int)Math.Round(screenY);
            return true;
        }

        /// <summary>
        /// Converts a screen point to a geographic position (X longitude, Y latitude).
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns>The position, or null when it cannot be computed.</returns>
        public Point? ScreenToGeo(Point screenPoint)
        {
            // Inverse of GeoToScreen. It projects the current corners on every call, interpolates
            // linearly in projected space, then unprojects.
            if (CurrentExtent() == null)
            {
                return null;
            }

            try
            {
                double[] bounds = { GPSCoordinate.DegreesToRadians(CurrentExtent().MinLongitude), GPSCoordinate.DegreesToRadians(CurrentExtent().MaxLatitude),
                                    GPSCoordinate.DegreesToRadians(CurrentExtent().MaxLongitude), GPSCoordinate.DegreesToRadians(CurrentExtent().MinLatitude) };
                MercatorProjection.ProjectMercator(bounds, 0, 2);
                // Equal screen steps are equal projected steps, so the latitude at mid-height is
                // generally not the average of the top and bottom latitudes.
                double[] projected = { screenPoint.X / RenderSize.Width * (bounds[2] - bounds[0]) + bounds[0],
                                       (1 - screenPoint.Y / RenderSize.Height) * (bounds[1] - bounds[3]) + bounds[3] };
                MercatorProjection.UnprojectMercator(projected, 0, 1);
                Point geo = new Point(GPSCoordinate.RadiansToDegrees(projected[0]), GPSCoordinate.RadiansToDegrees(projected[1]));
                if (double.IsNaN(geo.X) || double.IsNaN(geo.Y))
                {
                    Debugger.Break();
                }
                return geo;
            }
            catch (Exception)
            {
                // Any exception during conversion is reported as null, which callers treat as a
                // point that cannot be mapped.
                return null;
            }
        }
        #endregion
        #endregion
    }
}

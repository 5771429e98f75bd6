/*
 * Draws one sonar channel as a stack of child visuals and turns mouse, wheel, keyboard and touch
 * input into changes of the view window held by a channel view model and a shared sonar view
 * model. Renderers, overlays and calibration handles all go into one observable chart-item
 * collection. Its change handler mirrors each add and remove into the visual children, and
 * OnRender asks every item to redraw in insertion order. Position, the height limits and the
 * horizontal scale are dependency properties kept in step with both view models through
 * PropertyChanged handlers wired in OnDataContextChanged, which is also where the models the input
 * handlers read are set. Subclasses supply the mapping between pixels, time, vertical values and
 * geographic points, and while depth calibration is on, track-point handles can be hovered,
 * selected and dragged to change sample depths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorroZo.Core;
using LorroZo.ViewModels;
using Point = System.Windows.Point;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;

/// <summary>
///     Renders a sonar track channel on a visual projection
/// </summary>
public abstract class SonarTrackControl : FrameworkElement
{
    /// <summary>
    /// Kept in a field so the control holds a reference to the listener it registers with the
    /// global event hub; the handler behind it only invalidates the visual.
    /// </summary>
    private readonly WeakEventListener<EventArgs> refreshListener;
    /// <summary>
    /// Set by StartCalibrationListening and passed again to RemoveListener in
    /// StopCalibrationListening, so both calls use the same instance; PropertyChangedEventManager
    /// holds listeners weakly, so this field is what keeps it alive.
    /// </summary>
    private WeakEventListener<PropertyChangedEventArgs> profileListener;
    /// <summary>
    /// Wheel zoom step: a negative wheel delta zooms by 1.2, growing the visible span by 20
    /// percent, and a positive one by 1/1.2, about 0.833.
    /// </summary>
    private readonly double zoomSensitivity = 1.2;
    /// <summary>
    /// Last value passed through the Position setter; the starting value -1000 only makes sure the
    /// first assignment of any other value reaches SetValue.
    /// </summary>
    private double lastPosition = -1000d;
    private DepthScaleOverlayBase depthScaleVisual;
    protected MouseDragTracker PanController;
    /// <summary>
    /// Grab point in chart coordinates (GetScreenX/GetScreenY of the pixel) for middle-button or
    /// Move-mode panning; while it is non-null, panning takes precedence over the other gestures in
    /// OnMouseMove.
    /// </summary>
    private Point? panStart;
    protected VisualCollection VisualChildren;
    /// <summary>
    /// Backing list for GetChartItems; its order is both the draw order and the index order
    /// GetVisualChild uses.
    /// </summary>
    private ObservableCollection<VisualAssetBase> chartItems;
    private SelectionRectangle selectionRectangle;
    /// <summary>
    /// Chart-coordinate corner where a Zoom-mode drag began; OnMouseLeftButtonUp reads its Value
    /// whenever the selection rectangle is still on the chart.
    /// </summary>
    private Point? selectionStart;
    private SonarChannelViewModel channelViewModel;
    private SonarViewerViewModel sonarViewModel;
    private TrackPathLayer trackPathLayer;
    /// <summary>
    /// Records whether the calibration visuals and the Profile listener are attached, so
    /// SetDepthCalibrationEnabled can ignore repeated requests.
    /// </summary>
    private bool depthCalibrationEnabled;
    private List<TrackPointVisual> trackPointVisuals;
    /// <summary>
    /// Previous draw-mode point, with Y scaled by 100; each captured mouse move interpolates from
    /// it to the new point and then moves it forward.
    /// </summary>
    private Point? drawStart;
    /// <summary>
    /// Reused buffer that CollectHitResult fills during each uncaptured mouse move; it is cleared
    /// before each hit test.
    /// </summary>
    private List<TrackPointVisual> hitResults = new List<TrackPointVisual>();
    /// <summary>
    /// hoveredPoint is the handle under the cursor and selectedPoint the handle grabbed in Select
    /// mode; their SelectedState values decide which highlight gets reset.
    /// </summary>
    private TrackPointVisual hoveredPoint;
    private TrackPointVisual selectedPoint;
    /// <summary>
    /// dragStart and dragStartDepth record the cursor in chart coordinates and the sample depth at
    /// the moment a handle was grabbed; every depth edit is computed from these, not from the
    /// previous move.
    /// </summary>
    private Point? dragStart;
    private double dragStartDepth;

    /// <summary>
    /// Each property's change callback only redraws, except Position, whose callback also pushes
    /// the value to the sonar view model; all default to 0 until OnDataContextChanged copies the
    /// model values in.
    /// </summary>
    public static DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position), typeof(double),
        typeof(SonarTrackControl), new UIPropertyMetadata(0d, OnPositionPropertyChanged));

    public static DependencyProperty LowerLimitProperty = DependencyProperty.Register(nameof(LowerLimit), typeof(double),
        typeof(SonarTrackControl), new UIPropertyMetadata(0d, OnLowerLimitPropertyChanged));

    public static DependencyProperty UpperLimitProperty = DependencyProperty.Register(nameof(UpperLimit), typeof(double),
        typeof(SonarTrackControl), new UIPropertyMetadata(0d, OnUpperLimitPropertyChanged));

    public static DependencyProperty HorizontalScaleProperty = DependencyProperty.Register(nameof(HorizontalScale),
        typeof(double), typeof(SonarTrackControl), new UIPropertyMetadata(0d, OnHorizontalScalePropertyChanged));

    protected SonarTrackControl()
    {
        VisualChildren = new VisualCollection(this);
        DataContextChanged += OnDataContextChanged;
        // The collection exists and is subscribed before anything is added, so every later chart
        // item also becomes a visual child.
        GetChartItems().CollectionChanged += OnChartItemsChanged;
        MouseMove += OnMouseMove;
        MouseLeftButtonDown += OnMouseLeftButtonDown;
        MouseRightButtonDown += OnMouseRightButtonDown;
        MouseLeftButtonUp += OnMouseLeftButtonUp;
        MouseWheel += OnMouseWheelZoom;
        // Registered with handledEventsToo so middle-button panning and the focus grab still
        // happen when another handler already marked the press or release handled.
        AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnAnyMouseDown), true);
        AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnAnyMouseUp), true);
        KeyDown += OnKeyPressed;
        // Touch manipulation must be enabled for the Manipulation events below to fire; they pan
        // and pinch-zoom the same view values the mouse does.
        IsManipulationEnabled = true;
        TouchDown += OnTouchPressed;
        ManipulationStarting += OnManipulationStart;
        ManipulationDelta += OnManipulationDelta;
        ManipulationInertiaStarting += OnManipulationInertiaStart;
        ManipulationCompleted += OnManipulationComplete;
        refreshListener = new WeakEventListener<EventArgs>(new EventHandler<EventArgs>(OnRefreshRequested));
        GlobalEventHub.Register2(refreshListener);
    }

    protected abstract DepthScaleOverlayBase CreateDepthScaleVisual();

    /// <summary>
    /// These abstract members define the coordinate mapping: GetScreenX and GetScreenY return the
    /// chart coordinates (time on X, vertical value on Y) that zooming, panning and selection work
    /// in, and the Convert methods scale a view size into the keyboard pan step.
    /// </summary>
    public abstract GeoPoint GetGeoPointAt(double time, int row);

    public abstract Point? FindScreenPoint(int index, double value);

    public abstract double GetScreenY(Point point);

    public abstract double GetScreenX(Point point);

    public abstract GeoPoint ToGeoPoint(Point point);

    protected abstract double ConvertHeightToValue(double height);

    protected abstract double ConvertWidthToTime(double width);

    public abstract double MeasureDistance(Point start, Point end);

    protected abstract double GetPixelScale();

    public SonarChannelViewModel GetChannelViewModel()
    {
        return channelViewModel;
    }

    public void SetChannelViewModel(SonarChannelViewModel viewModel)
    {
        channelViewModel = viewModel;
    }

    public SonarViewerViewModel GetSonarViewModel()
    {
        return sonarViewModel;
    }

    public void SetSonarViewModel(SonarViewerViewModel viewModel)
    {
        sonarViewModel = viewModel;
    }

    /// <summary>
    ///     The position in time
    /// </summary>
    public double Position
    {
        get => (double) GetValue(PositionProperty);
        set
        {
            // Skips SetValue when the value matches the last one set here, so setting Position
            // again from a model change this control caused does nothing. Animations started with
            // BeginAnimation bypass this setter and do not update lastPosition.
            if (value != lastPosition)
            {
                lastPosition = value;
                SetValue(PositionProperty, value);
            }
        }
    }

    /// <summary>
    ///     The lower height limit
    /// </summary>
    public double LowerLimit
    {
        get => (double) GetValue(LowerLimitProperty);
        set => SetValue(LowerLimitProperty, value);
    }

    /// <summary>
    ///     The upper height limit
    /// </summary>
    public double UpperLimit
    {
        get => (double) GetValue(UpperLimitProperty);
        set => SetValue(UpperLimitProperty, value);
    }

    /// <summary>
    ///     Horizontal scale
    /// </summary>
    public double HorizontalScale
    {
        get => (double) GetValue(HorizontalScaleProperty);
        set
        {
            // Only a different value is stored, so the redraw callback runs on real changes only.
            if (value != HorizontalScale)
                SetValue(HorizontalScaleProperty, value);
        }
    }

    /// <summary>
    ///     The width visible (ms).
    /// </summary>
    public double Width_ms => GetChannelViewModel()?.Width_ms ?? 0;

    /// <summary>
    /// The chart-item count serves as the visual child count; this holds because
    /// OnChartItemsChanged adds and removes the same items in VisualChildren.
    /// </summary>
    protected override int VisualChildrenCount => GetChartItems().Count;

    /// <summary>
    ///     The renderables.
    /// </summary>
    protected ObservableCollection<VisualAssetBase> GetChartItems()
    {
        // Created on first use, so the constructor's subscription and any early Add see the same
        // collection.
        return chartItems ??
               (chartItems = new ObservableCollection<VisualAssetBase>());
    }

    protected void SetChartItems(ObservableCollection<VisualAssetBase> items)
    {
        chartItems = items;
    }

    /// <summary>
    /// The static callbacks forward to the instance; the as-cast makes a call for any other
    /// DependencyObject a no-op.
    /// </summary>
    private static void OnPositionPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
        (o as SonarTrackControl)?.UpdatePosition();
    }

    private static void OnLowerLimitPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
        (o as SonarTrackControl)?.Refresh();
    }

    private static void OnUpperLimitPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
        (o as SonarTrackControl)?.Refresh();
    }

    private static void OnHorizontalScalePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
        (o as SonarTrackControl)?.Refresh();
    }

    private void UpdatePosition()
    {
        // Pushes the time to the sonar view model; during a Position animation the callback runs
        // for each animated value, so the model follows the animation.
        if (GetSonarViewModel() != null) GetSonarViewModel().Position = Position;
        InvalidateVisual();
    }

    private void Refresh()
    {
        InvalidateVisual();
    }

    private void OnKeyPressed(object sender, KeyboardEventArgs e)
    {
        //Zoom in/out, pan left/right and up/down
        var mult = 1;
        // Ctrl triples both steps: with mult 1 the zoom factor is 1.25 and the pan amount 15, and
        // with Ctrl they become 1.75 and 45.
        if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) ||
            e.KeyboardDevice.IsKeyDown(Key.RightCtrl)) mult = 3;

        double vScale;
        var zoomFactor = 1 + .25 * mult;
        // Plus zooms in to 1/1.25 = 0.8 of the current span and minus zooms out by 1.25; both keep
        // fixed the point half a view width before Position and halfway down the vertical range.
        if (e.KeyboardDevice.IsKeyDown(Key.Add) || e.KeyboardDevice.IsKeyDown(Key.OemPlus))
            ZoomAt(1.0 / zoomFactor,
                new Point(GetSonarViewModel().Position - GetChannelViewModel().Width_ms / 2,
                    GetChannelViewModel().UpperLimit + GetChannelViewModel().Height / 2));
        else if (e.KeyboardDevice.IsKeyDown(Key.Subtract) || e.KeyboardDevice.IsKeyDown(Key.OemMinus))
            ZoomAt(zoomFactor,
                new Point(GetSonarViewModel().Position - GetChannelViewModel().Width_ms / 2,
                    GetChannelViewModel().UpperLimit + GetChannelViewModel().Height / 2));

        vScale = 0;
        double hPan = 0;
        var panAmount = 15 * mult;
        // Each pan step is the converted view size times the pan amount, negative for Left and Up.
        if (e.KeyboardDevice.IsKeyDown(Key.Left))
            hPan = ConvertWidthToTime(GetChannelViewModel().Width_ms) * -panAmount;
        else if (e.KeyboardDevice.IsKeyDown(Key.Right))
            hPan = ConvertWidthToTime(GetChannelViewModel().Width_ms) * panAmount;

        if (e.KeyboardDevice.IsKeyDown(Key.Up))
            vScale = ConvertHeightToValue(GetChannelViewModel().Height) * -panAmount;
        else if (e.KeyboardDevice.IsKeyDown(Key.Down))
            vScale = ConvertHeightToValue(GetChannelViewModel().Height) * panAmount;

        //move(negative hPan to scale backward in time)
        GetSonarViewModel().SuspendPlaybackForScroll();
        // The position change sits inside a playback suspend/resume pair that runs for every key
        // press, even when hPan and vScale are both 0.
        if (vScale != 0)
            GetChannelViewModel().VerticalPosition += vScale;
        GetSonarViewModel().Position += hPan;
        GetSonarViewModel().ResumePlaybackAfterScroll();
        // Every key is marked handled, including keys that changed nothing here.
        e.Handled = true;
    }

    protected void OnAutoFitRequested(object sender, EventArgs e)
    {
        GetChannelViewModel().AutoFit = true;
    }

    private void OnRefreshRequested(object sender, EventArgs e)
    {
        InvalidateVisual();
    }

    private void OnManipulationStart(object sender, ManipulationStartingEventArgs e)
    {
        // Rotation is not requested, so only translation and scale deltas arrive; the cursor stays
        // hidden until OnManipulationComplete restores it.
        e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
        e.ManipulationContainer = this;
        Mouse.OverrideCursor = Cursors.None;
    }

    private void OnManipulationComplete(object sender, ManipulationCompletedEventArgs e)
    {
        Mouse.OverrideCursor = null;
    }

    private void OnManipulationInertiaStart(object sender, ManipulationInertiaStartingEventArgs e)
    {
        // DesiredDeceleration is in device-independent units per millisecond squared: 1920 / 1000
        // / 1000 = 0.00192, which equals 1920 units per second squared.
        e.TranslationBehavior = new InertiaTranslationBehavior
        {
            InitialVelocity = e.InitialVelocities.LinearVelocity,
            DesiredDeceleration = 1920 * 1.0 / 1000.0 / 1000.0
        };
        e.Handled = true;
    }

    protected virtual void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
        // Any scale other than exactly 1 zooms. Dividing by it means spreading the fingers shrinks
        // the visible span around the manipulation origin: a scale of 1.25 gives ZoomAt(0.8, ...).
        if (Math.Abs(e.DeltaManipulation.Scale.X - 1) > 0)
        {
            ZoomAt(1.0 / e.DeltaManipulation.Scale.X,
                new Point(GetScreenX(e.ManipulationOrigin), GetScreenY(e.ManipulationOrigin)));
        }

        if (e.DeltaManipulation.Translation.Length > 0)
        {
            // Pixels become time and vertical units via the visible span per pixel: with Width_ms
            // 2000 over 1000 pixels, a 10-pixel drag moves Position by 20. The values are
            // subtracted so the content follows the finger.
            var dPosition = e.DeltaManipulation.Translation.X * (GetChannelViewModel().Width_ms / RenderSize.Width);
            var dVertical = e.DeltaManipulation.Translation.Y *
                            (GetChannelViewModel().Height / RenderSize.Height);

            GetChannelViewModel().VerticalPosition -= dVertical;
            GetSonarViewModel().Position -= dPosition;
        }

        e.Handled = true;

        // During inertia, once Position reaches either time bound the delta is reported as
        // boundary feedback to WPF.
        if (e.IsInertial)
            if (Position >= GetSonarViewModel().MaxTimePosition ||
                Position <= GetSonarViewModel().MinTimePosition)
                e.ReportBoundaryFeedback(e.DeltaManipulation);
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The previous channel's models stop driving this control, and its renderers leave it.
        if (GetChannelViewModel() != null)
        {
            // Unhooking comes before the models are replaced, since GetSonarViewModel still
            // returns the old model here; the ToList copy avoids removing from the collection
            // while enumerating it, which would throw.
            foreach (var renderer in GetChartItems().Where(item => item is SonarTrackRendererBase || item is RefreshableVisual).ToList())
                GetChartItems().Remove(renderer);
            GetChannelViewModel().PropertyChanged -= OnChannelViewModelPropertyChanged;
            GetSonarViewModel().PropertyChanged -= OnSonarViewModelPropertyChanged;
            GetSonarViewModel().TrackViewModel.VisualProvider.PropertyChanged -= OnVisualProviderPropertyChanged;
        }
        SetChannelViewModel(DataContext as SonarChannelViewModel);
        // A DataContext that is not a channel view model leaves the control with no channel
        // renderers and no channel subscriptions.
        if (GetChannelViewModel() == null) return;

        SetSonarViewModel(GetChannelViewModel().SonarViewerViewModel);

        UpdateCursor();

        // SetVisual gives the model a reference back to this control, and RenderSize is copied now
        // because MeasureOverride only updates it on the next layout pass.
        GetChannelViewModel().SetVisual(this);
        GetChannelViewModel().RenderSize = RenderSize;
        GetChannelViewModel().PropertyChanged += OnChannelViewModelPropertyChanged;
        GetSonarViewModel().PropertyChanged += OnSonarViewModelPropertyChanged;

        GetSonarViewModel().TrackViewModel.VisualProvider.PropertyChanged += OnVisualProviderPropertyChanged;

        // Copying the model values into the dependency properties triggers their change callbacks,
        // which redraw; the Position callback also writes the value back to the sonar view model.
        LowerLimit = GetChannelViewModel().LowerLimit;
        UpperLimit = GetChannelViewModel().UpperLimit;
        Position = GetSonarViewModel().Position;
        HorizontalScale = GetChannelViewModel().HorizontalScale;

        // With DirectX a single renderer draws the channel: a TrackSonarLayer for SidescanBoth and
        // a SonarSweepRenderer otherwise. Without DirectX, one pane per SonarSample is added, and
        // each becomes its own visual child.
        if (Views.DirectXSupport.HasDirectX)
        {
            if (GetChannelViewModel().Channel == eSonarChannel.SidescanBoth)
                GetChartItems().Add(new TrackSonarLayer(this, GetChannelViewModel()));
            else
                GetChartItems().Add(new SonarSweepRenderer(this, GetChannelViewModel()));
        }
        else
        {
            foreach (SonarSample sample in GetChannelViewModel().TrackChannel.GetPoints())
                GetChartItems().Add(SonarPaneFactory.CreateSonarPane(this, sample, GetChannelViewModel()));
        }

        // Calibration visuals and the depth scale are added after the renderers, so they draw on
        // top of them.
        if (GetChannelViewModel().DepthCalibration)
            SetDepthCalibrationEnabled(true);

        if (GetSonarViewModel().ShowDepthScale)
            ShowDepthScaleVisual();
    }

    /// <summary>
    ///     Starts listening to depth calibration updates.
    /// </summary>
    private void StartCalibrationListening()
    {
        // Visuals are added before the listener is registered, so a Profile change always finds
        // visuals to refresh.
        AddTrackVisuals();

        profileListener = new WeakEventListener<PropertyChangedEventArgs>(
            new EventHandler<PropertyChangedEventArgs>((object s, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Profile") RefreshCalibrationVisuals();
            }));

        // The weak-event manager already filters by property name, so the lambda's own Profile
        // check is a second guard.
        PropertyChangedEventManager.AddListener(GetCalibrationTrack(),
                                                profileListener, "Profile");
    }

    /// <summary>
    ///     Stops changes to track points being listened to
    /// </summary>
    private void StopCalibrationListening()
    {
        PropertyChangedEventManager.RemoveListener(GetCalibrationTrack(),
                                                   profileListener, "Profile");
        RemoveTrackVisuals();
    }

    /// <summary>
    ///     Shows calibration mode.
    /// </summary>
    public bool GetDepthCalibrationEnabled()
    {
        return depthCalibrationEnabled;
    }

    /// <summary>
    ///     Toggles the calibration mode.
    /// </summary>
    ///
    /// <param name="on"> true to on. </param>
    public void SetDepthCalibrationEnabled(bool on)
    {
        // A call with the current state returns early, so visuals and the Profile listener are
        // never attached twice or removed when absent.
        if (on == depthCalibrationEnabled)
            return;

        depthCalibrationEnabled = on;

        if (depthCalibrationEnabled)
        {
            StartCalibrationListening();
            return;
        }

        StopCalibrationListening();
    }

    /// <summary>
    ///     Clears the calibration UI.
    /// </summary>
    protected void RemoveTrackVisuals()
    {
        // Works even when calibration visuals were never added, because both the path layer and
        // the point list are checked for null first.
        if (trackPathLayer != null && GetChartItems().Contains(trackPathLayer))
            GetChartItems().Remove(trackPathLayer);

        trackPathLayer = null;

        if (trackPointVisuals == null) return;

        foreach (var t in trackPointVisuals) GetChartItems().Remove(t);

        trackPointVisuals.Clear();
        trackPointVisuals = null;
    }

    /// <summary>
    ///     Shows the calibration UI.
    /// </summary>
    protected void AddTrackVisuals()
    {
        // The path layer goes in before the points, so the handles draw over the line; each
        // DepthSample gets its own TrackPointVisual holding that sample object.
        trackPathLayer = new TrackPathLayer(this, GetCalibrationTrack().TrackPoints, null);
        GetChartItems().Add(trackPathLayer);

        trackPointVisuals = new List<TrackPointVisual>();

        foreach (DepthSample tp in GetCalibrationTrack().TrackPoints)
        {
            var dtp = new TrackPointVisual(this, tp, null);
            trackPointVisuals.Add(dtp);
            GetChartItems().Add(dtp);
        }
    }

    /// <summary>
    ///     Updates the calibration visuals.
    /// </summary>
    private void RefreshCalibrationVisuals()
    {
        // Redraws the path and every TrackPointVisual found in the chart items, not only those
        // listed in trackPointVisuals.
        trackPathLayer?.Render3();

        foreach (var dtp in GetChartItems().Where(item => item is TrackPointVisual)) dtp.Render3();
    }

    private void OnVisualProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only the property named by this string-table entry changes the cursor; other provider
        // changes are ignored.
        if (e.PropertyName == StringTable.Lookup(303896704))
            UpdateCursor();
    }

    protected virtual void OnSonarViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Setting Position from the model goes through the guarded setter, so a change this
        // control pushed into the model comes back as a no-op.
        if (e.PropertyName == nameof(Position))
        {
            Position = GetSonarViewModel().Position;
        }
        else if (e.PropertyName == StringTable.Lookup(303895613))
        {
            // The depth scale shown or hidden follows the channel model's ShowDepthScale value.
            if (GetChannelViewModel().ShowDepthScale)
                ShowDepthScaleVisual();
            else
                HideDepthScaleVisual();
            InvalidateVisual();
        }
    }

    protected virtual void OnChannelViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UpperLimit))
        {
            UpperLimit = GetChannelViewModel().UpperLimit;
        }
        else if (e.PropertyName == nameof(LowerLimit))
        {
            LowerLimit = GetChannelViewModel().LowerLimit;
        }
        else if (e.PropertyName == StringTable.Lookup(303954548) ||
                 e.PropertyName == StringTable.Lookup(303955409) ||
                 e.PropertyName == StringTable.Lookup(303955424) ||
                 e.PropertyName == "Gain")
        {
            // Three string-table-named properties and Gain change the image content, so each
            // RefreshableVisual rebuilds before the redraw; Offset, Zoom, TrackAdjustment and
            // Sensitivity below need only a redraw.
            foreach (var g in GetChartItems())
                (g as RefreshableVisual)?.Refresh();
            InvalidateVisual();
        }
        else if (e.PropertyName == "Offset" ||
                 e.PropertyName == "Zoom" ||
                 e.PropertyName == "TrackAdjustment" ||
                 e.PropertyName == "Sensitivity")
        {
            InvalidateVisual();
        }
        else if (e.PropertyName == nameof(HorizontalScale))
        {
            HorizontalScale = GetChannelViewModel().HorizontalScale;
        }
        else if (e.PropertyName == "DepthCalibration")
        {
            // The model's DepthCalibration flag drives calibration mode, and the call is ignored
            // when the state already matches.
            SetDepthCalibrationEnabled(GetChannelViewModel().DepthCalibration);
        }
    }

    private void ShowDepthScaleVisual()
    {
        if (GetChannelViewModel() == null)
            return;

        // The overlay is created once by the subclass and reused on later shows; the Contains
        // check keeps it from being added twice.
        if (depthScaleVisual == null) depthScaleVisual = CreateDepthScaleVisual();

        if (!GetChartItems().Contains(depthScaleVisual))
            GetChartItems().Add(depthScaleVisual);
    }

    private void HideDepthScaleVisual()
    {
        // Hiding only removes the overlay from the chart; the instance is kept for the next show.
        if (depthScaleVisual != null && GetChartItems().Contains(depthScaleVisual))
            GetChartItems().Remove(depthScaleVisual);
    }

    /// <summary>
    ///     Draws the chart items in the order they were added.
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        //Draws renderables in order added
        foreach (var r in GetChartItems()) r.Render3();
    }

    /// <summary>
    ///     Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and
    ///     returns a child at the specified index from a collection of child elements.
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
        // The valid range matches VisualChildrenCount, the chart-item count.
        if (index < 0 || index >= VisualChildrenCount)
            throw new ArgumentOutOfRangeException($"{nameof(index)} out of range");

        return GetChartItems()[index];
    }

    private void OnChartItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // New items are appended to VisualChildren and rendered at once, so they appear without
        // waiting for OnRender; removed items leave the visual tree.
        if (e.NewItems != null)
            foreach (VisualAssetBase r in e.NewItems)
            {
                VisualChildren.Add(r);
                r.Render3();
            }

        if (e.OldItems != null)
            foreach (VisualAssetBase r2 in e.OldItems)
            {
                VisualChildren.Remove(r2);
            }
    }

    protected override Size MeasureOverride(Size constraint)
    {
        // Each measure pass hands the offered size to the channel view model, keeping its
        // RenderSize current.
        if (GetChannelViewModel() != null)
            GetChannelViewModel().RenderSize = constraint;
        return base.MeasureOverride(constraint);
    }

    private void UpdateCursor()
    {
        // Cursor shapes come from FrameworkElement resources in the application dictionary. Ruler
        // and MeasureHeight share the cross cursor, and any other mode sets Cursor to null,
        // clearing the control's own cursor.
        switch (GetSonarViewModel().TrackViewModel.VisualProvider.VisualPlotterMouseMode)
        {
            case eVisualPlotterMouseMode.Move:
                Cursor = ((FrameworkElement) Application.Current.Resources["Movecursor"]).Cursor;
                break;
            case eVisualPlotterMouseMode.DropPin:
                Cursor = ((FrameworkElement) Application.Current.Resources["DropPincursor"]).Cursor;
                break;
            case eVisualPlotterMouseMode.Draw:
                Cursor = ((FrameworkElement) Application.Current.Resources["Drawcursor"]).Cursor;
                break;
            case eVisualPlotterMouseMode.Zoom:
                Cursor = ((FrameworkElement) Application.Current.Resources["Zoomcursor"]).Cursor;
                break;
            case eVisualPlotterMouseMode.Ruler:
            case eVisualPlotterMouseMode.MeasureHeight:
                Cursor = ((FrameworkElement) Application.Current.Resources["Crosscursor"]).Cursor;
                break;
            default:
                Cursor = null;
                break;
        }
    }

    /// <summary>
    ///     Updates the view.
    /// </summary>
    ///
    /// <param name="rectangle"> The rectangle. </param>
    protected void AnimateToRect(Rect rectangle)
    {
        //Store the current view values
        var upperlimit = GetChannelViewModel().UpperLimit;
        var lowerlimit = GetChannelViewModel().LowerLimit;
        var t0 = Position;
        var scale = GetChannelViewModel().HorizontalScale;

        var centerY = rectangle.Top + rectangle.Height / 2;

        // The model gets the target view first. Example: a rectangle from 10 to 12 with a minimum
        // gap of 5 gives UpperLimit 10 and LowerLimit max(15, 12) = 15, so the view is never
        // shorter than the gap.
        GetChannelViewModel().UpperLimit = rectangle.Top;
        GetChannelViewModel().LowerLimit = Math.Max(rectangle.Top + SonarChannelViewModel.GetMinLimitGap(),
            rectangle.Bottom);
        // Centres the vertical position on the rectangle, using the Height the model reports after
        // the limits change.
        GetChannelViewModel().VerticalPosition = centerY - GetChannelViewModel().Height / 2;

        var hScale = ConvertWidthToTime(rectangle.Width);
        GetChannelViewModel().HorizontalScale = hScale;

        var center = rectangle.Left + rectangle.Width / 2;
        // Position is set to the rectangle centre plus half the visible width, clamped between the
        // model's min and max time.
        var newT0 = Math.Max(GetSonarViewModel().MinTimePosition,
            Math.Min((double) GetSonarViewModel().MaxTimePosition, center + Width_ms / 2));

        GetSonarViewModel().Position = newT0;

        // Each saved value is compared with the property's current value, which differs only if
        // the model's change notification reached this control. FillBehavior.Stop releases each
        // 350 ms animation at its end, leaving the base value already set from the model.
        if (lowerlimit != LowerLimit)
        {
            var da = new DoubleAnimation
            {
                From = lowerlimit, To = LowerLimit, Duration = TimeSpan.FromMilliseconds(350),
                FillBehavior = FillBehavior.Stop
            };

            BeginAnimation(LowerLimitProperty, da);
        }

        if (upperlimit != UpperLimit)
        {
            var da2 = new DoubleAnimation
            {
                From = upperlimit, To = UpperLimit, Duration = TimeSpan.FromMilliseconds(350),
                FillBehavior = FillBehavior.Stop
            };

            BeginAnimation(UpperLimitProperty, da2);
        }

        //Perform animation
        if (scale != HorizontalScale)
        {
            var da3 = new DoubleAnimation
            {
                From = scale, To = GetChannelViewModel().HorizontalScale, Duration = TimeSpan.FromMilliseconds(350),
                FillBehavior = FillBehavior.Stop
            };

            BeginAnimation(HorizontalScaleProperty, da3);
        }

        if (t0 != Position)
        {
            var da4 = new DoubleAnimation
            {
                From = t0, To = GetSonarViewModel().Position, Duration = TimeSpan.FromMilliseconds(350),
                FillBehavior = FillBehavior.Stop
            };

            BeginAnimation(PositionProperty, da4);
        }
    }

    /// <summary>
    ///     Zooms about a point, taking into account vScale and hScale.
    /// </summary>
    ///
    /// <param name="delta">   The zoom delta. </param>
    /// <param name="staticp"> The static point. </param>
    protected virtual void ZoomAt(double delta, Point staticp)
    {
        // Manual zoom turns auto-fit off; it is switched back on below only when the zoomed view
        // would be taller than the data range.
        GetChannelViewModel().AutoFit = false;
        // sx and sy are the growth of the span, and xr and yr place the fixed point as a fraction
        // of the view. Example: Width_ms 1000, delta 1.2 and a point 250 after Position give sx
        // 200 and xr 0.25, so the new view starts 50 earlier and spans 1200, and the point stays
        // at 300/1200 = 0.25.
        var sx = GetChannelViewModel().Width_ms * delta - GetChannelViewModel().Width_ms;
        var xr = (staticp.X - Position) / GetChannelViewModel().Width_ms;

        var sy = GetChannelViewModel().Height * delta - GetChannelViewModel().Height;
        var yr = (staticp.Y - GetChannelViewModel().UpperLimit) / GetChannelViewModel().Height;

        //Stretch the rectangle ratio to rectangle size
        var rectangle = new Rect(
            Position - sx * xr,
            GetChannelViewModel().UpperLimit - sy * yr,
            GetChannelViewModel().Width_ms + sx,
            GetChannelViewModel().Height + sy);

        // The bounds come back as b and then a; below, b - a is used as the data height and a as
        // its top.
        GetChannelViewModel().TryGetDataRange(out var b, out var a);

        //Update the scale factors
        if (rectangle.Width / RenderSize.Width >= SonarChannelViewModel.MinHorizontalScale)
            if (rectangle.Width / RenderSize.Width <= SonarChannelViewModel.MaxHorizontalScale)
            {
                // The horizontal change is applied only while the width per pixel stays within the
                // model's minimum and maximum horizontal scale; otherwise Position and the scale
                // are left unchanged.
                GetSonarViewModel().Position = rectangle.Left;
                GetChannelViewModel().HorizontalScale = rectangle.Width / RenderSize.Width;
            }

        // A view taller than the data range is replaced by the whole range, and auto-fit is turned
        // back on.
        if (rectangle.Height > b - a)
        {
            rectangle = new Rect(
                Position - sx * xr,
                a,
                GetChannelViewModel().Width_ms + sx,
                b - a);

            GetChannelViewModel().AutoFit = true;
        }

        //Ensure that min height constraint is obeyed
        if (rectangle.Height >= SonarChannelViewModel.GetMinLimitGap())
            if (rectangle.Height <= b)
            {
                // The limits are written only when the height is at least the minimum gap and no
                // more than b; the lower limit again stays at least the minimum gap below the top.
                GetChannelViewModel().UpperLimit = rectangle.Top;
                GetChannelViewModel().LowerLimit =
                    Math.Max(rectangle.Top + SonarChannelViewModel.GetMinLimitGap(),
                        rectangle.Bottom);
            }
    }

    private void OnMouseWheelZoom(object sender, MouseWheelEventArgs e)
    {
        var zoomFactor = e.Delta < 0 ? zoomSensitivity : 1 / zoomSensitivity;
        // Wheel zoom keeps the chart point under the cursor fixed.
        var m = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)));

        ZoomAt(zoomFactor, m);
    }

    protected virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Releasing ends any capture and pan and resumes playback, even when neither was started.
        ReleaseMouseCapture();
        panStart = null;
        GetSonarViewModel().ResumePlaybackAfterScroll();

        var cursor = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)));

        // A drag rectangle is applied only when it has nonzero width and height. A click without a
        // drag, or one along a single axis, just removes the rectangle and the state.
        if (selectionRectangle != null && GetChartItems().Contains(selectionRectangle))
            if (cursor.X != selectionStart.Value.X)
                if (cursor.Y != selectionStart.Value.Y)
                {
                    // The corners are sorted and clamped: time to the model's min and max time,
                    // vertical values to MinUpperLimit and MaxLowerLimit. Example: a drag from
                    // (40, 9) to (10, 3) with MinUpperLimit 5 and MaxLowerLimit at least 9 gives
                    // t0 10, t1 40, u0 5 and l0 9.
                    GetChartItems().Remove(selectionRectangle);
                    GetChannelViewModel().AutoFit = false;
                    var t0 = Math.Max(GetSonarViewModel().MinTimePosition,
                        Math.Min(cursor.X, selectionStart.Value.X));
                    var u0 = Math.Max(GetChannelViewModel().MinUpperLimit,
                        Math.Min(cursor.Y, selectionStart.Value.Y));
                    var l0 = Math.Min(GetChannelViewModel().MaxLowerLimit,
                        Math.Max(cursor.Y, selectionStart.Value.Y));
                    var t1 = Math.Min(Math.Max(cursor.X, selectionStart.Value.X),
                        (double) GetSonarViewModel().MaxTimePosition);

                    AnimateToRect(new Rect(new Point(t0, u0), new Point(t1, l0)));
                }

        // Every left-button release clears the selection, drag, draw and cursor state, whatever
        // the mouse mode, and takes the selection rectangle off the chart.
        GetChartItems().Remove(selectionRectangle);
        // Removing a null or absent rectangle just returns false, so this also runs after the zoom
        // branch has removed it.
        selectionRectangle = null;
        selectionStart = null;
        dragStart = null;

        // Resets the selected handle's highlight and clears the hover.
        SetSelectedPoint(null);

        drawStart = null;

        Mouse.OverrideCursor = null;
    }

    private void OnAnyMouseUp(object sender, MouseButtonEventArgs e)
    {
        // A middle-button release ends the middle-button pan started in OnAnyMouseDown; every
        // button release resets the selection highlight.
        if (e.ChangedButton == MouseButton.Middle)
        {
            ReleaseMouseCapture();
            Mouse.OverrideCursor = null;
            panStart = null;
            GetSonarViewModel().ResumePlaybackAfterScroll();
        }

        SetSelectedPoint(null);
    }

    private void OnAnyMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Taking keyboard focus on every press lets OnKeyPressed receive the zoom and arrow keys.
        Keyboard.Focus(this);

        if (e.ChangedButton == MouseButton.Middle)
        {
            // Middle-button panning works in every mouse mode.
            CaptureMouse();
            Mouse.OverrideCursor = ((FrameworkElement) Application.Current.Resources["Movingcursor"]).Cursor;
            GetSonarViewModel().SuspendPlaybackForScroll();

            panStart = new Point
            {
                X = GetScreenX(e.GetPosition(this)),
                Y = GetScreenY(e.GetPosition(this))
            };
        }
    }

    private void OnTouchPressed(object sender, TouchEventArgs e)
    {
        // A touch closes an open context menu.
        if (ContextMenu != null)
            ContextMenu.IsOpen = false;
    }

    protected virtual void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    protected virtual void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Any running scroll animation is stopped before the press is interpreted.
        GetSonarViewModel().StopScrollAnimation();

        // A double click only requests auto-fit and does not start the current mode's action.
        if (e.ClickCount == 2)
        {
            GetChannelViewModel().AutoFit = true;
            e.Handled = true;
            return;
        }

        var cursorMode = GetSonarViewModel().TrackViewModel.VisualProvider.VisualPlotterMouseMode;

        switch (cursorMode)
        {
            case eVisualPlotterMouseMode.Select:
                // Select grabs only a handle already under the cursor from the last hover test;
                // dragStartDepth is read from the visual SetSelectedPoint found for that sample.
                if (hoveredPoint != null)
                {
                    CaptureMouse();
                    SetSelectedPoint(hoveredPoint.GetTrackPoint());
                    dragStart = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)));
                    dragStartDepth = selectedPoint.GetTrackPoint().GetDepth();
                }

                break;

            case eVisualPlotterMouseMode.Zoom:
                CaptureMouse();
                Mouse.OverrideCursor = Cursors.Cross;
                GetSonarViewModel().SuspendPlaybackForScroll();

                // Any leftover rectangle is removed before a new one starts at the pressed point.
                if (selectionRectangle != null && GetChartItems().Contains(selectionRectangle))
                    GetChartItems().Remove(selectionRectangle);

                selectionStart = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)));

                selectionRectangle = new SelectionRectangle(this, selectionStart.Value);
                GetChartItems().Add(selectionRectangle);
                break;

            case eVisualPlotterMouseMode.Draw:
                CaptureMouse();
                // Y is scaled by 100 here and in OnMouseMove, so the calibration track receives
                // all draw points in that unit.
                drawStart = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)) * 100);
                break;

            case eVisualPlotterMouseMode.Move:
                CaptureMouse();
                Mouse.OverrideCursor = ((FrameworkElement) Application.Current.Resources["Movingcursor"]).Cursor;
                GetSonarViewModel().SuspendPlaybackForScroll();

                panStart = new Point
                {
                    X = GetScreenX(e.GetPosition(this)), Y = GetScreenY(e.GetPosition(this))
                };

                // A new tracker is created for each Move-mode press.
                PanController = new MouseDragTracker(this);
                break;

            case eVisualPlotterMouseMode.DropPin:
                // Opens the waypoint dialog at the geographic point under the cursor, with the
                // height-map depth at the cursor's chart X truncated to an int.
                var gpsPosition = ToGeoPoint(e.GetPosition(this));

                var depthAt = GetChannelViewModel().TrackChannel.GetHeightMap().GetDepthAt((int) GetScreenX(e.GetPosition(this)));

                GetSonarViewModel().TrackViewModel.WaypointViewModelManager.ShowNewWaypointDialog(gpsPosition.Latitude,
                    gpsPosition.Longitude, depthAt);
                break;

            default:
                break;
        }
    }

    protected virtual void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (GetSonarViewModel() != null)
        {
            // Every move reports the depth under the cursor, passing longitude as X and latitude
            // as Y.
            var v = ToGeoPoint(e.GetPosition(this));
            var d = GetScreenY(e.GetPosition(this));
            GetSonarViewModel().SetDepthAtPoint(new Point(v.Longitude, v.Latitude), d);
        }

        // Captured moves drive the active gesture; uncaptured moves only update the hover.
        if (this == Mouse.Captured)
        {
            if (GetSonarViewModel().TrackViewModel.VisualProvider.VisualPlotterMouseMode ==
                eVisualPlotterMouseMode.Draw && drawStart.HasValue)
            {
                var y = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)) * 100);

                // Interpolates between the previous and current draw points, then advances
                // drawStart so the next segment starts here.
                GetCalibrationTrack().InterpolateRange(drawStart.Value, y);

                drawStart = y;
            }

            // panStart is not advanced, so the offset is measured from the grab point in the
            // current mapping; panning wins over the selection rectangle and the point drag.
            if (panStart.HasValue)
            {
                var pos = new Point(GetScreenX(e.GetPosition(this)), GetScreenY(e.GetPosition(this)));
                var scaleX = pos.X - panStart.Value.X;
                var scaleY = pos.Y - panStart.Value.Y;

                GetChannelViewModel().VerticalPosition -= scaleY;
                GetSonarViewModel().Position -= scaleX;
            }
            else if (selectionStart.HasValue && selectionRectangle != null)
            {
                selectionRectangle.SetEndPoint(new Point(GetScreenX(e.GetPosition(this)),
                    GetScreenY(e.GetPosition(this))));
                selectionRectangle.Render3();
            }
            else if (selectedPoint != null && dragStart.HasValue)
            {
                // Depth follows the cursor in units of 100: with dragStartDepth 500 (div 5) and
                // the cursor moved from Y 20 to Y 23, delta is 5 - (20 - 23) = 8 and the depth
                // becomes 800.
                var div = dragStartDepth / 100.0;

                var delta = div - (dragStart.Value.Y - GetScreenY(e.GetPosition(this)));

                selectedPoint.GetTrackPoint().SetDepth(delta * 100);
                GetCalibrationTrack().NotifyPointEdited(selectedPoint.GetTrackPoint());
            }
        }
        else
        {
            hitResults.Clear();
            // Only TrackPointVisual nodes can be hits; other visuals are skipped, but their
            // children are still tested.
            VisualTreeHelper.HitTest(this,
                FilterHitTest,
                CollectHitResult,
                new PointHitTestParameters(e.GetPosition((UIElement) sender)));

            // The loop returns on its first element, so only the first reported hit becomes the
            // hover.
            if (hitResults.Count > 0)
                foreach (var t in hitResults)
                {
                    SetHoveredPoint(t);
                    return;
                }

            // With nothing under the cursor, the old hover highlight is reset unless that handle
            // is Selected.
            if (hoveredPoint != null)
            {
                if (hoveredPoint.GetSelectedState() != SelectableItem.SelectedState.Selected)
                {
                    hoveredPoint.SetSelectedState(SelectableItem.SelectedState.Normal);
                    hoveredPoint.Render3();
                }

                hoveredPoint = null;
            }
        }
    }

    private SonarTrackViewModel GetCalibrationTrack()
    {
        return GetSonarViewModel()?.DepthCalibrationViewModel;
    }

    public HitTestResultBehavior CollectHitResult(HitTestResult e)
    {
        // Collects each hit and continues, so hitResults ends up holding every handle under the
        // point.
        hitResults.Add(e.VisualHit as TrackPointVisual);
        return HitTestResultBehavior.Continue;
    }

    public HitTestFilterBehavior FilterHitTest(DependencyObject d)
    {
        if (d is TrackPointVisual)
            return HitTestFilterBehavior.Continue;
        return HitTestFilterBehavior.ContinueSkipSelf;
    }

    private void SetHoveredPoint(TrackPointVisual tp)
    {
        // The previous hover is reset only if it is a different handle still in MouseOver, and the
        // new one is raised only from Normal, so hovering never overwrites a Selected state.
        if (hoveredPoint != null)
            if (hoveredPoint != tp)
                if (hoveredPoint.GetSelectedState() == SelectableItem.SelectedState.MouseOver)
                {
                    hoveredPoint.SetSelectedState(SelectableItem.SelectedState.Normal);
                    hoveredPoint.Render3();
                }

        if (tp != null)
        {
            hoveredPoint = tp;

            if (hoveredPoint.GetSelectedState() == SelectableItem.SelectedState.Normal)
            {
                tp.SetSelectedState(SelectableItem.SelectedState.MouseOver);
                hoveredPoint.Render3();
            }
        }
    }

    private TrackPointVisual FindTrackPointVisual(DepthSample target)
    {
        // Matches by reference, so only the visual made for that exact DepthSample object is
        // returned; null when there is none.
        return GetChartItems().FirstOrDefault(r =>
            r is TrackPointVisual track && ReferenceEquals(track.GetTrackPoint(), target)) as TrackPointVisual;
    }

    /// <summary>
    ///     Sets the selected track point.
    /// </summary>
    ///
    /// <param name="target"> The point to select. </param>
    protected void SetSelectedPoint(DepthSample target)
    {
        // The previous selection is reset to Normal and redrawn, the target's visual is looked up
        // only when target is non-null, and the hover is cleared in every case.
        if (selectedPoint != null)
        {
            selectedPoint.SetSelectedState(SelectableItem.SelectedState.Normal);
            selectedPoint.Render3();
        }

        if (target != null) selectedPoint = FindTrackPointVisual(target);

        hoveredPoint = null;
    }
}

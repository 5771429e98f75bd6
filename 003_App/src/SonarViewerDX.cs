/*
 * Renders a scrolling sonar channel view with Direct3D into a texture image, then draws that image
 * plus marker and depth overlays into a WPF visual. The constructor wires up a renderer, a tile
 * cache over the channel's points, a GPU event query and a weak palette listener. Render3 sizes
 * the target, updates the visible data range, pushes shader parameters and draws. When the cache
 * reports an update or still has pending work, a 50 ms dispatcher timer calls Render3 again, so
 * redraws repeat until loading settles. Subclasses supply the gain value, vessel updates and the
 * overlay rectangle provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using SharpDX.Direct3D11;

internal abstract class SonarTrackRendererBase : VisualAssetBase, IRenderable
{
    /// <summary>
    /// Wraps _renderTarget so the Direct3D output can be drawn as an ordinary WPF rectangle.
    /// </summary>
    private readonly ImageBrush _mapSource;
    private readonly GraphicsDeviceState _deviceState;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakListener;

    /// <summary>
    /// Null until the first _resyncRenderTarget, and Render3 treats null as needing a resync.
    /// </summary>
    private TimingEventArgs _surfaceArgs;
    private D3DTextureImage _renderTarget;
    protected int pixelHeight;
    protected int pixelWidth;
    protected SonarImageRenderer sonarRenderer;
    protected TileCache trackDataSet;
    /// <summary>
    /// At most one retry timer is kept, because every place that assigns it stops the previous one
    /// first.
    /// </summary>
    private DispatcherTimer LoaderRetryTimer;
    protected SounderDataSet trackChannel;
    protected IRectProvider overlayLayer;
    protected SonarChannelViewModel trackInfo;
    protected int lineCapacity;
    protected int sampleCapacity;
    private Query waitQuery;
    protected AtlasTileGroupBuilder markerSet;
    protected abstract float GetGainValue();
    protected abstract void update_vessel();
    protected abstract IRectProvider CreateOverlay(Rect window);
    protected double frameIntervalMs = 10;

    protected SonarTrackRendererBase(SonarTrackControl host, SonarChannelViewModel channelModel, int samples = 1024, int lines = 512) : base(host)
    {
        sampleCapacity = samples;
        lineCapacity = lines;
        trackChannel = channelModel.TrackChannel;
        trackInfo = channelModel;
        _renderTarget = new D3DTextureImage();
        _renderTarget.IsFrontBufferAvailableChanged += backBufferChanged_;
        _mapSource = new ImageBrush() {ImageSource = _renderTarget};

        // Replaces the default interval with 1000 divided by the time per record. For example,
        // points spanning 20000 with 400 records give 50 per record and a value of 20.
        if (trackChannel.GetPoints().Count > 0)
        {
            var pings = trackChannel.GetPoints().Sum(x => x.RecordCount);
            frameIntervalMs = 1000.0 / ((trackChannel.GetPoints()[trackChannel.GetPoints().Count - 1].EndTime - trackChannel.GetPoints()[0].StartTime) / pings);
        }

        _deviceState = new GraphicsDeviceState(false, false);
        var renderer = new SonarImageRenderer(trackChannel.Channel);
        renderer.SetDeviceState(_deviceState);
        sonarRenderer = renderer;
        // Times are divided by 1000 and depths by 100 before reaching the shader, with max depth
        // passed before min depth.
        sonarRenderer.UpdateTransform(trackChannel.StartTimeMS / 1000f, trackChannel.EndTimeMS / 1000f,
            (float)(trackChannel.MaxDepth / 100.0), (float)(trackChannel.MinDepth / 100.0), trackChannel.GetRenderParams());
        sonarRenderer.UploadPalette(trackInfo.SelectedPalette.BitmapPalette.ToArray());
        sonarRenderer.SetShaderRange(float.MinValue, float.MaxValue);
        // The cache is set to null on release, so every later access to it uses the
        // null-conditional operator.
        trackDataSet = new TileCache(trackInfo.SonarViewerViewModel.Track, 60, sampleCapacity, lineCapacity, trackChannel.GetPoints(), sonarRenderer);
        // Each cache update replaces the single 50 ms timer, whose tick calls Render3, so a burst
        // of updates collapses into one redraw.
        trackDataSet.AddUpdatedListener((sender, args) =>
        {
            if (LoaderRetryTimer != null)
            {
                LoaderRetryTimer.Stop();
                LoaderRetryTimer = null;
            }

            LoaderRetryTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50),
                DispatcherPriority.Normal, _loadingCounter, Application.Current.MainWindow.Dispatcher);
        });
        // An event query marks the end of submitted GPU work, and _createAndRenderToTexture waits
        // on it before refreshing the image.
        waitQuery = new Query(sonarRenderer.GetDeviceState().Device, new QueryDescription()
        {
            Type = QueryType.Event,
            Flags = QueryFlags.None
        });
        // A weak listener keeps channelModel from holding this object strongly. The empty property
        // name subscribes to all changes, which _onPaletteChanged then filters.
        _weakListener = new WeakEventListener<PropertyChangedEventArgs>(_onPaletteChanged);
        PropertyChangedEventManager.AddListener(channelModel, _weakListener, string.Empty);
        SonarRendererManager.GetInstance().AddSonarRenderer(trackInfo.SonarViewerViewModel.TrackViewModel, this);
    }


    /// <summary>
    /// Stops the retry timer, drops the cache, disposes the query and device state, and detaches
    /// the image from the brush.
    /// </summary>
    public void ReleaseDeviceResources()
    {
        LoaderRetryTimer?.Stop();
        LoaderRetryTimer = null;
        trackDataSet = null;
        BufferHelper.SafeDispose(ref waitQuery);
        waitQuery = null;
        if (sonarRenderer != null)
        {
            sonarRenderer.GetDeviceState().Dispose();
            sonarRenderer.SetDeviceState(null);
        }

        _mapSource.ImageSource = null;
        _renderTarget.IsFrontBufferAvailableChanged -= backBufferChanged_;
        _renderTarget?.Dispose();
    }

    /// <summary>
    /// Redraws when the front buffer becomes available again, but only with a device and a positive
    /// size from the last Render3.
    /// </summary>
    private void backBufferChanged_(object sender,
        DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (_renderTarget != null && _renderTarget.IsFrontBufferAvailable)
        {
            if (_deviceState?.Device != null && pixelHeight > 0 && pixelWidth > 0)
            {
                _resyncRenderTarget();
                _createAndRenderToTexture();
            }
        }
    }

    private void _onPaletteChanged(object sender, PropertyChangedEventArgs e)
    {
        // nameof yields just "SelectedPalette", matching the view model's notification for that
        // property.
        if (e.PropertyName == nameof(trackInfo.SelectedPalette))
        {
            sonarRenderer.UploadPalette(trackInfo.SelectedPalette.BitmapPalette.ToArray());
        }
    }

    public override void Render3()
    {
        // Stops any pending retry so ticks do not stack. A new timer is started at the end only if
        // work remains.
        LoaderRetryTimer?.Stop();
        LoaderRetryTimer = null;

        // Ceiling lets a fractional size still cover the whole area. A zero or negative size
        // returns before any GPU work.
        pixelWidth = (int) Math.Ceiling(Host.RenderSize.Width);
        pixelHeight = (int) Math.Ceiling(Host.RenderSize.Height);
        if (pixelHeight <= 0 || pixelWidth <= 0)
            return;
        // The window spans Width_ms back from the current position horizontally, and from
        // UpperLimit to LowerLimit vertically. For example, position 60000 and width 10000 give
        // 50000 to 60000.
        var projectionWindow = new Rect(
            new Point(trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms,
                Host.UpperLimit),
            new Point(trackInfo.SonarViewerViewModel.Position, Host.LowerLimit));
        // The overlay is created once, and afterwards only its bounds change.
        if (overlayLayer == null)
            overlayLayer = CreateOverlay(projectionWindow);
        overlayLayer.SetBounds(projectionWindow);
        // Requests data 10000 beyond each window edge, so the window above loads 40000 to 70000.
        // The last flag is true only for Strong noise reduction.
        trackDataSet?.UpdateVisibleRange((int) (trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms) - 10000,
            (int) trackInfo.SonarViewerViewModel.Position + 10000, trackInfo.NoiseReduction, trackInfo.NoiseReductionPasses == LorroZo.SonarViewerDX.eNoiseReduction.Strong);
        // Records whether the cache still had pending work, which decides whether the retry timer
        // is started below.
        var wasRunning = trackDataSet?.ProcessPending() == true;
        sonarRenderer.SetTimeOffset(GetGainValue());
        update_vessel();
        sonarRenderer.SetShaderViewport(overlayLayer.GetLeft(), overlayLayer.GetTop(), overlayLayer.GetRight(), overlayLayer.GetBottom());
        sonarRenderer.SetOffsets((float)Host.LowerLimit,(float)Host.UpperLimit);
        ApplyImageAdjustments();
        // The surface and device state are rebuilt on the first frame and whenever the rounded
        // host size changes.
        if (_surfaceArgs == null || _renderTarget.PixelWidth != pixelWidth ||
            _renderTarget.PixelHeight != pixelHeight)
        {
            _resyncRenderTarget();
        }

        _createAndRenderToTexture(); //renders on the window.

        if (wasRunning)
        {
           LoaderRetryTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50),
                DispatcherPriority.Normal, _loadingCounter, Application.Current.MainWindow.Dispatcher);
        }
    }

    /// <summary>
    /// Builds fresh surface arguments for the current pixel size bound to _renderTarget. It then
    /// resets the device with them and resizes the renderer's sample range, so pixelWidth and
    /// pixelHeight must already be set.
    /// </summary>
    private void _resyncRenderTarget()
    {
        var surfaceArgs = new TimingEventArgs();
        surfaceArgs.SetStart(TimeSpan.Zero);
        surfaceArgs.SetDuration(TimeSpan.Zero);
        surfaceArgs.SetViewportSize(new Size(pixelWidth, pixelHeight));
        surfaceArgs.SetPosition(_renderTarget);
        _surfaceArgs = surfaceArgs;
        sonarRenderer.GetDeviceState().Reset(_surfaceArgs);
        sonarRenderer.SetSampleRange(pixelWidth, pixelHeight);
    }

    /// <summary>
    /// Renders the GPU frame, then yields on the UI thread until the event query reports the GPU
    /// has finished, so Refresh publishes a complete frame.
    /// </summary>
    private void _createAndRenderToTexture()
    {
        using (var dc = RenderOpen())
        {
            sonarRenderer.GetDeviceState().Render(_surfaceArgs);
            sonarRenderer.GetDeviceState().Device.ImmediateContext.End(waitQuery);
            while (!sonarRenderer.GetDeviceState().Device.ImmediateContext.IsDataAvailable(waitQuery)) Thread.Yield();
            _renderTarget.Refresh();
            dc.DrawRectangle(_mapSource, null, new Rect(new Point(0, 0), new Point(pixelWidth, pixelHeight)));
            // The depth line sits inside this check too, so it is drawn only when markerSet
            // exists.
            if (markerSet != null)
            {

                RenderReferencePath(dc, markerSet.GetPointGroups(), (int) (trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms),
                    (int) trackInfo.SonarViewerViewModel.Position, Brushes.Red);
                RenderReferencePath(dc, markerSet.GetBandGroups(), (int) (trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms),
                    (int) trackInfo.SonarViewerViewModel.Position, Brushes.Aqua);
                RenderStrike(dc, markerSet.GetLineGroups(), (int) (trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms),
                    (int) trackInfo.SonarViewerViewModel.Position, Brushes.Yellow);
                RenderDepth(trackInfo.TrackChannel, dc, (int) (trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms),
                    (int) trackInfo.SonarViewerViewModel.Position);
            }
        }
    }

    /// <summary>
    /// Keeps samples whose Index lies in the inclusive range from windowLower to the upper bound.
    /// Each is mapped through Host.FindScreenPoint, and they are stroked as one open, unfilled
    /// 2-wide polyline. A null screen point throws at .Value.
    /// </summary>
    private void RenderReferencePath(DrawingContext dc, List<DepthSample2> r, int windowLower, int _, Brush utm)
    {
        var renderGeometry = new List<Point>();
        foreach (var dp in r)
        {
            if (dp.Index >= windowLower && dp.Index <= _)
            {
                renderGeometry.Add(Host
                    .FindScreenPoint(dp.Index, dp.Magnitude).Value);
            }
        }
            

        var streamGeometry = new StreamGeometry();
        // An empty selection still draws an empty geometry, which shows nothing.
        if (renderGeometry.Count > 0)
        {
            using (var ctx = streamGeometry.Open())
            {
                ctx.BeginFigure(renderGeometry[0], false, false);
                ctx.PolyLineTo(renderGeometry, true, false);
            }
        }
    
            
        dc.DrawGeometry(
            null,
            new Pen(utm, 2),
            streamGeometry);
    }

    /// <summary>
    /// Uses the same inclusive window filter as RenderReferencePath, but draws each point as a
    /// filled dot of radius 5 with no outline.
    /// </summary>
    private void RenderStrike(DrawingContext dc, List<DepthSample2> r, int windowLower, int _, Brush strikeBrush)
    {
        var renderGeometry = new List<Point>();
        foreach (var dp in r)
        {
            if (dp.Index >= windowLower && dp.Index <= _)
            {
                renderGeometry.Add(Host
                    .FindScreenPoint(dp.Index, dp.Magnitude).Value);
            }
            
        }
        foreach (var point in renderGeometry)
        {
            dc.DrawEllipse(strikeBrush, null,
                point, 5, 5);
        }
    }

    /// <summary>
    /// Samples the height map every 500 units across the inclusive window, divides depth by 100 as
    /// the constructor's transform does, and strokes a 3-wide line. For example, a window of 50000
    /// to 60000 gives 21 points.
    /// </summary>
    private void RenderDepth(SounderDataSet sonarChannel, DrawingContext dc, int windowLower, int _)
    {
        double incr;
        var renderGeometry = new List<Point>();
        for (incr = windowLower; incr <= _; incr += 500)
        {
            renderGeometry.Add(Host.FindScreenPoint(
                (int) incr,
                sonarChannel.GetHeightMap().GetDepthAt((int) incr) / 100.0).Value);
        }

   
        var streamGeometry = new StreamGeometry();
        if (renderGeometry.Count > 0)
        {
            using (var ctx = streamGeometry.Open())
            {
                ctx.BeginFigure(renderGeometry[0], false, false);
                ctx.PolyLineTo(renderGeometry, true, false);
            }
        }
     
        dc.DrawGeometry(
            null,
            new Pen(Brushes.HotPink, 3),
            streamGeometry);
    }


    /// <summary>
    /// Render3 stops this timer first, so each timer produces at most one tick.
    /// </summary>
    private void _loadingCounter(object sender, EventArgs e)
    {
        Render3();
    }

    /// <summary>
    /// Virtual so subclasses can change how brightness, contrast and sharpen reach the renderer.
    /// The third gain parameter is fixed at 1.
    /// </summary>
    protected virtual void ApplyImageAdjustments()
    {
        sonarRenderer.ApplyGainParams(trackInfo.Brightness, trackInfo.Contrast,
            1f, trackInfo.Sharpen);
    }
}

/*
 * Draws a depth track with Direct3D into a texture shown through an ImageBrush in a WPF drawing
 * visual, and supports hover picking from a copy of that texture. Render is the entry point: the
 * first call sets up the device, renderer and timestamp queries, and every call updates the
 * viewport, rebuilds the surface when the pixel size changes, then calls Draw. Draw renders, waits
 * until the GPU queries finish, and copies the texture into _drawingPanelDataPointer. MouseOver
 * then reads a 32-bit index per pixel from that copy and maps it back to a track point. The
 * option-change handlers redraw only while GPUUpdated is set. ReleaseDeviceResources clears that
 * flag, so the next Render builds everything again.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using LorroZo.WeakEventListeners;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Views;
using DataBox = SharpDX.DataBox;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;
using Point = System.Windows.Point;

public class GpuTrackVisual : DrawingVisualComponentAsset, IRenderable
{
  private ImageBrush myImageBrush;
  private GraphicsDeviceState d12_view;
  private ComponentRenderer imageBrushManager;
  private SonarOverlayItem _viewModel;
  private Stopwatch stopwatch;
  private TimingEventArgs renderdata;
  private D3DTextureImage d12_surface;
  private Direct3DRenderer drawingPanel;
  private ExtentTransform extentTransform;
  /// <summary>
  /// Pixel size of the render area, rounded up from the panel's RenderSize in Render.
  /// </summary>
  private int PixelWidth;
  private int PixelHeight;
  private readonly WeakEventListener<PropertyChangedEventArgs> _weakModelListener;
  private readonly WeakEventListener<EventArgs> _compositeChangeListener;
  private Query timeStampQuery1;
  private Query timeStampQuery2;
  private Query TimestampDisjointQuery;
  /// <summary>
  /// Set at the start of TryInitializeD3D11 and cleared by ReleaseDeviceResources. It gates both
  /// option handlers and decides whether Render must initialize.
  /// </summary>
  private bool GPUUpdated;
  /// <summary>
  /// Extent captured by the latest Render. MouseOver and the ActiveRange handler use it, so both
  /// need at least one Render first.
  /// </summary>
  private GeographicExtent _mapExtent;

  public GpuTrackVisual(SonarOverlayItem vm)
    : base(vm)
  {
    _viewModel = vm;
    base.Visible = true;
    _weakModelListener = new WeakEventListener<PropertyChangedEventArgs>(viewModel_PropertyChanged);
    // An empty property name makes PropertyChangedEventManager deliver every property change on
    // Options to this listener.
    PropertyChangedEventManager.AddListener(_viewModel.Options, _weakModelListener, string.Empty);

    _compositeChangeListener = new WeakEventListener<EventArgs>(ViewModel_CompositeChange);
    TrackChangedEventListenerManager.AddListener(vm.Options,
      _compositeChangeListener);
  }

  private void ViewModel_CompositeChange(object sender, EventArgs e)
  {
    if (GPUUpdated)
    {
      // Reloads the track, palette and depth range. PrevMemoryIndex is set to 0 so the next hover
      // is treated as a change and re-highlights.
      drawingPanel.SetTrack(_viewModel.Options.CompositeDepthTrack);
      UpdateDepthRange();
      UpdateDrawingPanel();
      PrevMemoryIndex = 0;
      Draw();
      Draw();
    }
  }

  private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (GPUUpdated)
    {
      // A MaxDisplayDepth change also matches the test below, so it rebuilds the palette, sets the
      // depth range twice and draws twice.
      if (e.PropertyName == nameof(_viewModel.Options.MaxDisplayDepth))
      {
        UpdateDrawingPanel();
        UpdateDepthRange();

        Draw();
      }

      if (e.PropertyName == "TrackPointPalette")
      {
        // A palette change is handled as a full composite change, which includes rebuilding the
        // palette texture.
        ViewModel_CompositeChange(null, null);
        return;
      }

      if (e.PropertyName == "MinDisplayDepth" || e.PropertyName == "MaxDisplayDepth")
      {
        UpdateDepthRange();
        Draw();
        return;
      }

      if (e.PropertyName == "ActiveRange")
      {
        // Uses the extent stored by the last Render, not a fresh one from the panel.
        drawingPanel?.UpdateActiveRange(_viewModel.Options.ActiveRange, _mapExtent);
        Draw();
      }
    }
  }


  public void ReleaseDeviceResources()
  {
    BufferHelper.SafeDispose(ref timeStampQuery1);
    BufferHelper.SafeDispose(ref timeStampQuery2);
    BufferHelper.SafeDispose(ref TimestampDisjointQuery);
    timeStampQuery1 = null;
    if (imageBrushManager != null)
    {
      imageBrushManager.DeviceState?.Dispose();
      imageBrushManager.DeviceState = null;
    }

    // Clearing the copied texture pointer makes MouseOver's IsEmpty check fail, so it stops
    // reading memory that belonged to the released device.
    _drawingPanelDataPointer = default;
    drawingPanel?.Cleanup();
    drawingPanel = null;
    if (d12_surface != null)
    {
      // Unsubscribes before disposing the surface, so a late front-buffer event cannot call
      // Create_Surface on a released surface.
      d12_surface.IsFrontBufferAvailableChanged -= OnIsFrontBufferAvailableChanged;
    }
    d12_surface?.Dispose();
    d12_surface = null;
    GPUUpdated = false;
  }

  private void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    // When the front buffer becomes available again, the surface is rebuilt and redrawn. This only
    // happens if a device exists and the last known size is positive.
    if ((d12_surface != null) && (d12_surface.IsFrontBufferAvailable))
    {
      if (d12_view?.Device != null && PixelHeight > 0 && PixelWidth > 0)
      {
        Create_Surface();
        Draw();
      }
    }
  }

  /// <summary>
  /// Order matters here. The queries and the renderer need d12_view's device, and the track,
  /// palette and depth range are set before BuildAndActivateRenderingView. No surface is created
  /// here; Render creates one because renderdata is still null.
  /// </summary>
  private void TryInitializeD3D11()
  {
    GPUUpdated = true;
    d12_surface = new D3DTextureImage();
    d12_surface.IsFrontBufferAvailableChanged += OnIsFrontBufferAvailableChanged;
    myImageBrush = new ImageBrush { ImageSource = d12_surface };
    stopwatch = new Stopwatch();
    stopwatch.Start();
    d12_view = new GraphicsDeviceState(false, true);

    imageBrushManager = new ComponentRenderer { DeviceState = d12_view };

    timeStampQuery1 = new Query(imageBrushManager.DeviceState.Device, new QueryDescription()
      { Type = QueryType.Timestamp, Flags = QueryFlags.None });
    timeStampQuery2 = new Query(imageBrushManager.DeviceState.Device, new QueryDescription()
      { Type = QueryType.Timestamp, Flags = QueryFlags.None });
    TimestampDisjointQuery = new Query(imageBrushManager.DeviceState.Device,
      new QueryDescription() { Type = QueryType.TimestampDisjoint, Flags = QueryFlags.None });

    GpuCompositor.GetInstance().Register(_viewModel.Options.ViewModelForDXAssetCollection,
      this);

    drawingPanel = new Direct3DRenderer(d12_view);
    imageBrushManager.AddRenderable(drawingPanel);
    drawingPanel.SetTrack(_viewModel.Options.CompositeDepthTrack);

    UpdateDrawingPanel();
    UpdateDepthRange();

    drawingPanel.BuildAndActivateRenderingView();
  }

  private void UpdateDepthRange()
  {
    if (_viewModel.Options.ShowBottomType)
    {
      // Minimum and maximum hardness for the PeakSV, E1 and E2 layers, narrowed to float for the
      // renderer.
      float peakSvMin = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.PeakSV].min_hardness;
      float peakSvMax = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.PeakSV].max_hardness;
      float e1Min = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.E1].min_hardness;
      float e1Max = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.E1].max_hardness;
      float e2Min = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.E2].min_hardness;
      float e2Max = (float)_viewModel.Options.hardness_manager_view_model.LayerViewModels[eBottomType.E2].max_hardness;
      // Display depths are divided by 100 before they are passed on, so a MinDisplayDepth of 250
      // becomes 2.5f.
      drawingPanel?.SetDisplayParameters((float)(_viewModel.Options.MinDisplayDepth / 100d),
        (float)(_viewModel.Options.MaxDisplayDepth / 100d), peakSvMin, peakSvMax, e1Min, e1Max, e2Min, e2Max,
        _viewModel.Options.hardness_manager_view_model.SelectedLayer.BottomType);
      return;
    }

    // Without bottom types, all hardness bounds are zero and the bottom type is Undefined.
    drawingPanel?.SetDisplayParameters((float)(_viewModel.Options.MinDisplayDepth / 100d),
      (float)(_viewModel.Options.MaxDisplayDepth / 100d), 0f, 0f, 0f, 0f, 0f, 0f, eBottomType.Undefined);
  }

  private void UpdateDrawingPanel()
  {
    if (imageBrushManager != null)
    {
      // Uses the selected hardness palette when bottom types are shown, otherwise the track
      // palette. A missing palette passes null.
      drawingPanel.CreatePalletTexture(
        (_viewModel.Options.ShowBottomType)
          ? _viewModel.Options.hardness_manager_view_model.SelectedPalette?.BitmapPalette.ToArray()
          : _viewModel.Options.TrackPointPalette?.BitmapPalette.ToArray());
    }
  }

  private void Create_Surface()
  {
    // Builds the frame parameters that Draw reuses until the size changes: zero start and
    // duration, the current pixel size, and the D3D image as target. Resetting the device state
    // applies them.
    var timing = new TimingEventArgs();
    timing.SetStart(TimeSpan.Zero);
    timing.SetDuration(TimeSpan.Zero);
    timing.SetViewportSize(new Size(PixelWidth, PixelHeight));
    timing.SetPosition(d12_surface);
    renderdata = timing;
    imageBrushManager.DeviceState.Reset(renderdata);
  }

  public override SelectableItem MouseOver(Point OverPoint)
  {
    // Picking needs a texture copied by Draw and a non-empty map extent.
    if (!_drawingPanelDataPointer.IsEmpty && _mapExtent != null && _mapExtent.Width > 0.0)
    {
      WebMercatorHelper.ExtentToCorners(_mapExtent, out Point TopLeft,
        out Point BottomRight);
      // Maps the hovered geographic point to a pixel in the copied texture, whose size is
      // _texWidth by _texHeight.
      WebMercatorHelper.ToPixelCoordinates(TopLeft, BottomRight,
        new GeoPoint(OverPoint.Y, OverPoint.X), _texWidth, _texHeight, out int px, out int py);

      // Each pixel holds a 32-bit value. The offset is row × RowPitch + column × 4, so pixel (10,
      // 3) with a RowPitch of 4096 is read at byte 12328.
      int MemoryIndex = Marshal.ReadInt32(IntPtr.Add(_drawingPanelDataPointer.DataPointer,
        py * _drawingPanelDataPointer.RowPitch + px * 4));
      // Work and redraw happen only when the index changes. Hovering the same index again returns
      // null.
      if (MemoryIndex != PrevMemoryIndex)
      {
        PrevMemoryIndex = MemoryIndex;
        // An index of 0 means no track is under the cursor, so the highlighted segment is cleared.
        if (MemoryIndex == 0)
        {
          drawingPanel.UpdateEdgeRestrictedTrackSegment(null);
          Draw();
        }
        else
        {
          int i = drawingPanel.GetTrackLookup().GetStartIndices().BinarySearch(MemoryIndex);
          if (i < 0)
          {
            // When there is no exact match, ~i is the insertion point, so ~i − 1 is the largest
            // start at or below the index. With starts [1, 500, 900] and index 620, the search
            // gives ~2, so i becomes 1 and the start is 500.
            i = ~i - 1;
          }

          var key = drawingPanel.GetTrackLookup().GetStartIndices()[i];
          GPSDepthTrack track = drawingPanel.GetTrackLookup().GetTracksByStart()[key];
          if (_viewModel.Options.IsCompositeTrack)
          {
            drawingPanel.UpdateEdgeRestrictedTrackSegment(track);
            Draw();
          }

          // The offset from the track's start picks the point: in the example above, point 620 −
          // 500 = 120.
          return _viewModel.GetItemOverlay(track.Track_points[MemoryIndex - key]);
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Snapshot of the texture taken by the latest Draw; MouseOver reads it between draws.
  /// </summary>
  private DataBox _drawingPanelDataPointer;
  private int _texWidth;
  private int _texHeight;

  private void Draw()
  {
    // Property events can arrive before initialization or after release; without a device there is
    // nothing to draw.
    if (imageBrushManager?.DeviceState?.Device == null)
    {
      return;
    }

    // RenderOpen replaces the visual's previous content with what this call draws.
    using var dc = RenderOpen();
    // The disjoint query brackets the frame, with one timestamp ended before Render and one after
    // it.
    imageBrushManager.DeviceState.Device.ImmediateContext.Begin(TimestampDisjointQuery);
    imageBrushManager.DeviceState.Device.ImmediateContext.End(timeStampQuery2);
    imageBrushManager.DeviceState.Render(renderdata);
    imageBrushManager.DeviceState.Device.ImmediateContext.End(timeStampQuery1);
    imageBrushManager.DeviceState.Device.ImmediateContext.End(TimestampDisjointQuery);
    while (!imageBrushManager.DeviceState.Device.ImmediateContext.IsDataAvailable(timeStampQuery2)) Thread.Yield();
    while (!imageBrushManager.DeviceState.Device.ImmediateContext.IsDataAvailable(timeStampQuery1)) Thread.Yield();
    while (!imageBrushManager.DeviceState.Device.ImmediateContext.IsDataAvailable(TimestampDisjointQuery)) Thread.Yield();

    //read timing results
    long d1data, d2data;
    imageBrushManager.DeviceState.Device.ImmediateContext.GetData(timeStampQuery2,
      out d2data);
    imageBrushManager.DeviceState.Device.ImmediateContext.GetData(timeStampQuery1,
      out d1data);
    imageBrushManager.DeviceState.Device.ImmediateContext.GetData(TimestampDisjointQuery,
      out QueryDataTimestampDisjoint disjointData);

    // Copies the finished frame so MouseOver picks against what is currently on screen.
    _drawingPanelDataPointer = d12_view.CopyTextureData(out _texWidth, out _texHeight);

    d12_surface.Refresh();

    dc.DrawRectangle(myImageBrush, null, new Rect(new Point(0, 0), new Point(PixelWidth, PixelHeight)));
  }

  /// <summary>
  /// Last index hovered; 0 stands for no track.
  /// </summary>
  private int PrevMemoryIndex;
  private List<GeoPoint> routeOverLay;
  private List<GeoPoint> routeOverLay2;

  /// <summary>
  /// Builds the overlay points once, taking one GPS position every 250 depth records up to the last
  /// track point's order. A last order of 1000 gives records 0, 250, 500 and 750.
  /// </summary>
  private void DrawOverlayTrackLine(App.Commands.PanelControl pb)
  {
    if (routeOverLay == null)
    {
      if (_viewModel.Options.CompositeDepthTrack is GPSDepthTrack gt)
      {
        var dc = ResourceCleanup.GetSonarFile(gt);
        if (dc?.GetSecondaryData() != null)
        {
          routeOverLay = new List<GeoPoint>();
          routeOverLay2 = new List<GeoPoint>();

          for (int i = 0; i < gt.Track_points[gt.Track_points.Count - 1].GetOrder(); i += 250)
          {
            routeOverLay.Add(dc.GetPrimaryData().GetGpsTrack().LatLngForDepthRecord(i));
          }
        }
      }
    }
    
    if (routeOverLay != null)
    {
      List<Point> _routeOverLaySceenPoints = new List<Point>();
      foreach (var pt in routeOverLay)
      {
        _routeOverLaySceenPoints.Add(pb.GeoToScreen(pt.Longitude, pt.Latitude).Value);
      }

      var routeOverLayLine = new StreamGeometry();
      using (var geometryContext = routeOverLayLine.Open())
      {
        if (_routeOverLaySceenPoints.Count > 0)
        {
          geometryContext.BeginFigure(_routeOverLaySceenPoints[0], false, false);
          geometryContext.PolyLineTo(_routeOverLaySceenPoints, true, false);
        }
      }

      // Freezing makes the geometry read-only before it is drawn.
      routeOverLayLine.Freeze();
      
      List<Point> _routeOverLaySceenPoints2 = new List<Point>();
      foreach (var pt in routeOverLay2)
      {
        _routeOverLaySceenPoints2.Add(pb.GeoToScreen(pt.Longitude, pt.Latitude).Value);
      }

      var routeOverLayLine2 = new StreamGeometry();
      using (var geometryContext = routeOverLayLine2.Open())
      {
        if (_routeOverLaySceenPoints2.Count > 0)
        {
          geometryContext.BeginFigure(_routeOverLaySceenPoints2[0], false, false);
          geometryContext.PolyLineTo(_routeOverLaySceenPoints2, true, false);
        }
      }

      routeOverLayLine2.Freeze();

      using var dc = RenderOpen();
      dc.DrawGeometry(null, new System.Windows.Media.Pen(Brushes.Red, 2), routeOverLayLine);
      dc.DrawGeometry(null, new System.Windows.Media.Pen(Brushes.LimeGreen, 2), routeOverLayLine2);
    }
  }


  public override void Render(App.Commands.PanelControl mapProjectionInfo)
  {
    // Stored first so the handlers and MouseOver see the extent of the latest frame.
    _mapExtent = mapProjectionInfo.CurrentExtent();

    if (!GPUUpdated)
    {
      TryInitializeD3D11();
    }

    drawingPanel.UpdateViewPort(mapProjectionInfo.CurrentExtent());
    drawingPanel.UpdateActiveRange(_viewModel.Options.ActiveRange, mapProjectionInfo.CurrentExtent());


    // Rounded up so a fractional size such as 799.2 covers the whole area at 800 pixels.
    PixelWidth = (int)Math.Ceiling(mapProjectionInfo.RenderSize.Width);
    PixelHeight = (int)Math.Ceiling(mapProjectionInfo.RenderSize.Height);

    // A zero-size panel skips surface creation and drawing, but the viewport and active range
    // above are still updated.
    if (PixelHeight <= 0 ||
        PixelWidth <= 0) return;

    // The surface is rebuilt on the first draw after initialization, or whenever the pixel size
    // differs from the current surface.
    if (renderdata == null ||  d12_surface.PixelWidth != PixelWidth ||
        d12_surface.PixelHeight != PixelHeight)
    {
      Create_Surface();
    }

    Draw();
  }
}

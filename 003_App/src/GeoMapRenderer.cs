/*
 * Renders a set of map layer view models into an offscreen bitmap. The constructor wraps each
 * layer in a viewer keyed by a z-order band and can add a grid with depth scales and overlays for
 * visible waypoint collections. RenderBitmap then lays out a panel bound to that visual at the
 * requested size and draws it at 96 dpi times the resolution multiple. With no layers, the
 * constructor returns before building the visual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.ViewModels.ProjectLayers;
using Views;

public sealed class GeoMapRenderer
{
    private readonly int _imageResolutionMultiple;
    private readonly Color _backgroundColor;
    private readonly GeoPlotterVisualProvider _visual;

    public GeoMapRenderer(IEnumerable<MapLayerViewModelBase> layers, Color backgroundColor, GeographicExtent extent = null, Size? canvasSize = null, bool isDrawingScale = false, bool isShaded = false, bool transparentWaypoints = false, int resolutionMultiple = 1)
    {
        _imageResolutionMultiple = resolutionMultiple;
        _backgroundColor = backgroundColor;

        // A list is used as it is, and any other sequence is copied once so that later passes do
        // not enumerate it again.
        var vmsArray = layers as IList<MapLayerViewModelBase> ?? layers.ToList();
        if (!vmsArray.Any())
            return;

        var visualCollection = new AssetCollectionSet();

        foreach (var asset in vmsArray)
        {
            // Polyline layers get keys from 2000 and the others from 1000, so with a ZOrder of 3 a
            // non-polyline layer gets 1003 and a polyline layer gets 2003.
            var assetZOrder = !MapLayerListController.IsPolylineType(asset.Type) 
                ? 1000 + asset.ZOrder
                : 2000 + asset.ZOrder;

            visualCollection.Add(assetZOrder, MapLayerListController.CreateLayerViewer(asset, true));
        }

        _visual = new GeoPlotterVisualProvider(visualCollection, false, true);

        if (isDrawingScale)
        {
            // The grid needs both the canvas size and the extent, so the constructor throws when
            // either is missing.
            if (canvasSize == null || extent == null)
                throw new Exception("Size and Geographic Extent required with drawing scale enabled.");

            // The grid takes key 500000, which is above every layer key and waypoint key used
            // here.
            _visual.AddVisualLayer(500000, new GridVisualComponentSet(canvasSize.Value, extent, isShaded, GetDepthScales(vmsArray)));
        }

        // Waypoint overlays take consecutive keys from 5000 and are added to the same collection
        // the visual provider was built from.
        var visualId = 5000;
        if (transparentWaypoints)
        {
            foreach (var collection in WaypointCollectionsViewModel.Instance.WaypointCollectionViewModels.Where(x=>x.Visible))
            {
                var model = new WaypointOverlay(new WaypointsEditorViewModel(collection.Model, null){ForImageExport = true});
                model.ExtentProvider = false;
                visualCollection.Add(visualId++,model);
            }
        }
    }

    /// <summary>
    /// Collects the depth scale view model of each isobath, shaded-relief or flat-raster layer in
    /// input order and skips every other layer type.
    /// </summary>
    private List<DepthScaleViewModel> GetDepthScales(IEnumerable<MapLayerViewModelBase> layers)
    {
        var depthscales = new List<DepthScaleViewModel>();

        foreach (var layer in layers)
        {
            if (layer is IsobathVectorMapLayerViewModel)
                depthscales.Add((layer as IsobathVectorMapLayerViewModel).DepthScaleViewModel);
            else if (layer is ShadedReliefMapLayerViewModel)
                depthscales.Add((layer as ShadedReliefMapLayerViewModel).DepthScaleViewModel);
            else if(layer is FlatRasterMapLayerViewModel)
                depthscales.Add((layer as FlatRasterMapLayerViewModel).DepthScaleViewModel);
        }

        return depthscales;
    }

    /// <summary>
    /// The extent is set on both the visual and the panel before layout so that they draw the same
    /// area.
    /// </summary>
    public RenderTargetBitmap RenderBitmap(Size bounds, GeographicExtent extent)
    {
        _visual.DesiredExtent = extent;

        var drawingControl = new App.Commands.PanelControl
        {
            Background = new SolidColorBrush(_backgroundColor),
            SnapsToDevicePixels = true,
            UseLayoutRounding = true,
            Width = bounds.Width,
            Height = bounds.Height,
            DataContext = _visual,
            TargetExtent = extent,
        };

        // Measuring and arranging the panel outside any window gives it ActualWidth and
        // ActualHeight. With 800×600 bounds and a multiple of 2, the bitmap is 1600×1200 pixels at
        // 192 dpi, which keeps the same logical size with twice the detail.
        drawingControl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        var callBack = drawingControl.DesiredSize;

        drawingControl.Arrange(new Rect(new System.Windows.Point(), callBack));

        var rbitmap = new RenderTargetBitmap((int) (drawingControl.ActualWidth*_imageResolutionMultiple),
            (int) (drawingControl.ActualHeight*_imageResolutionMultiple), 96*_imageResolutionMultiple, 96*_imageResolutionMultiple, PixelFormats.Pbgra32);

        rbitmap.Render(drawingControl as Visual);
        // Clearing DataContext after rendering detaches the panel from the shared visual.
        drawingControl.DataContext = null;

        return rbitmap;
    }
}

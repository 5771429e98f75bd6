/*
 * Draws a raster layer's brush over the screen rectangle of its geographic extent, optionally
 * clipped to a polygon geometry picked by scale. The constructor builds the polygon cache once
 * from the view model's multi-scale polygons. Each Render call projects the extent corners through
 * the canvas. When polygons exist, it picks a geometry for the current view height, updates the
 * geometry owner's transform from projected points, and pushes that geometry as a clip before
 * drawing.
 */
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;

public sealed class RasterMapLayerVisual : DrawingVisualComponentAsset
{
    private readonly RasterMapLayerExportContext _asset;
    private readonly ClipPolygonGeometry _polygonCache;

    public RasterMapLayerVisual(RasterMapLayerExportContext asset) : base(asset)
    {
        _asset = asset;
        _polygonCache = new ClipPolygonGeometry(asset.RasterMapLayerViewModel.MultiScalePolygons);
    }

    public override void Render(App.Commands.PanelControl layerCanvas)
    {
        // Without an extent there is nothing to place, and RenderOpen is never called, so the
        // visual keeps its previous drawing.
        if (_asset.RasterMapLayerViewModel.Extent == null) return;

        using (DrawingContext dc = RenderOpen())
        {
            var topLeft = layerCanvas.GeoToScreen(_asset.RasterMapLayerViewModel.Extent.MinLongitude, 
                _asset.RasterMapLayerViewModel.Extent.MaxLatitude);
            var bottomRight = layerCanvas.GeoToScreen(_asset.RasterMapLayerViewModel.Extent.MaxLongitude
                , _asset.RasterMapLayerViewModel.Extent.MinLatitude);

            // GeoToScreen can return null; a missing corner ends rendering with the newly opened
            // drawing left empty.
            if (topLeft == null || bottomRight == null)
            {
                return;
            }

            if (_polygonCache.GetPolygons() != null)
            {
                var optimizedPolygon =
                    _polygonCache.GetGeometryForScale(layerCanvas.CurrentExtent().Height, layerCanvas.RenderSize.Height,
                        _asset.ForImageExport);

                var centerPoint = layerCanvas.GeoToScreen(optimizedPolygon.GetExtent().Center.Longitude,
                    optimizedPolygon.GetExtent().Center.Latitude);

                // The transform is anchored at the projected center of the polygon's extent and at
                // its north-west corner (MinLongitude, MaxLatitude).
                var westPoint = layerCanvas.GeoToScreen(optimizedPolygon.GetExtent().MinLongitude,
                    optimizedPolygon.GetExtent().MaxLatitude);

                if (centerPoint == null || westPoint == null)
                {
                    return;
                }

                optimizedPolygon.GetOwner().UpdateTransform((Point)centerPoint, (Point)westPoint);
                // The clip is pushed before DrawRectangle so the brush only shows inside the
                // polygon.
                dc.PushClip(optimizedPolygon.GetGeometry());
            }

            // Rect built from two points spans both, whichever way round they lie on screen.
            dc.DrawRectangle(
                _asset.RasterMapLayerViewModel.RasterBrush,
                null,
                new Rect((Point)topLeft, (Point)bottomRight)
            );
        }
    }
}

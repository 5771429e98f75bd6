/*
 * Draws a background image layer from map tiles. The constructor sets up a tile provider over the
 * image's MBTiles data and an optional clip geometry. Each Render call fetches the tiles for the
 * panel's current extent and size, sorts them, and reports them back to the provider. It then
 * paints each tile as a brush-filled rectangle inside the optional clip.
 */
using System;
using System.Linq;
using System.Windows;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

public sealed class BackgroundImageVisual2 : DrawingVisualComponentAsset
{
    private readonly ImageExportContext _layerViewModel;
    private ClipPolygonGeometry _multiscaleContext;
    /// <summary>
    /// Created only when the image has MBTiles data, reading tiles through a loader tied to the
    /// application's main window.
    /// </summary>
    private readonly TileAssetProvider _bitmapTileProvider;

    public BackgroundImageVisual2(ImageExportContext imageMapLayerViewModel) : base(imageMapLayerViewModel)
    {
        _layerViewModel = imageMapLayerViewModel;
        if (_layerViewModel.ImageMapLayerViewModel?.BackgroundImage?.MBTiles != null)
            _bitmapTileProvider =
                new SqliteTileProvider(
                    new TileLoader(Application.Current.MainWindow,
                        _layerViewModel.ImageMapLayerViewModel.BackgroundImage.MBTiles), _layerViewModel.ImageMapLayerViewModel.BackgroundImage.MBTiles);
        CreateOrSelectMultiScale();
    }

    private void CreateOrSelectMultiScale()
    {
        //if the background image has a polygon, create the multiscale representation for them to clip it
        if (_layerViewModel.ImageMapLayerViewModel.ClipToLayer && _layerViewModel.ImageMapLayerViewModel.MultiScalePolygons != null)
            _multiscaleContext = new ClipPolygonGeometry(_layerViewModel.ImageMapLayerViewModel.MultiScalePolygons);
        else
            _multiscaleContext = null;

        // Raised whichever way the clip choice went.
        _layerViewModel.VisualAssetChanged?.Invoke(_layerViewModel);
    }


    public override void Render(App.Commands.PanelControl e)
    {
        // Without a current extent nothing is drawn and RenderOpen is not called, so the visual
        // keeps its previous content.
        if (e.CurrentExtent() == null) return;

        //get the list of sorted rasters
        var images = _bitmapTileProvider.GetImages(e.CurrentExtent(), e.RenderSize);
        var list = images
            .Select(GetRasterTileVisual)
            .ToList();
        // RasterTileComparer fixes the draw order, since later rectangles paint over earlier ones.
        list.Sort(new RasterTileComparer());

        if (images?.Count > 0)
            _bitmapTileProvider.TilesReceived(images);

        //get our drawing context and draw to it
        var dc = RenderOpen();

        try
        {
            //first do we have a clip?
            if (_multiscaleContext?.GetActiveMultiScale() != null)
            {
                var poly =
                    _multiscaleContext.GetZoomPolygonForCurrentScale(e.CurrentExtent().Height, e.RenderSize.Height, true);

                if (poly != null)
                {
                    var ul = e.GeoToScreen(poly.GetExtent().Center.Longitude,
                        poly.GetExtent().Center.Latitude);

                    var bottomRight = e.GeoToScreen(poly.GetExtent().MinLongitude,
                        poly.GetExtent().MaxLatitude);

                    // Returning here still runs the finally block, so the context is closed and
                    // this frame's drawing is left empty.
                    if (!ul.HasValue || !bottomRight.HasValue) return;
                    poly.GetOwner().SetPoints(ul.Value, bottomRight.Value);
                    dc.PushClip(poly.GetGeometry());
                }
            }

            //for each pixelated image draw it.
            foreach (var item in list)
            {
                // The top-left corner comes from the tile's west and north edges, the far corner
                // from its east and south edges.
                var dest = e.GeoToScreen(item.RasterTile.GetExtent().MinLongitude, item.RasterTile.GetExtent().MaxLatitude);
                var to = e.GeoToScreen(item.RasterTile.GetExtent().MaxLongitude, item.RasterTile.GetExtent().MinLatitude);

                if (dest.HasValue && to.HasValue)
                    dc.DrawRectangle(item.GetBrush(), null,
                        new Rect(dest.Value, new Point(Math.Ceiling(to.Value.X), Math.Ceiling(to.Value.Y))));
            }
        }
        finally
        {
            dc?.Dispose();
        }
    }

    private RasterTileVisual GetRasterTileVisual(ImageHolderBase a)
    {
        // Each tile visual takes the layer's opacity at render time with animation off, so an
        // opacity change shows on the next render.
        return new RasterTileVisual(a)
        {
            AnimateOpacity = false,
            Opacity = _layerViewModel.ImageMapLayerViewModel.Opacity
        };
    }
}

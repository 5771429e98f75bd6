/*
 * Draws a background image as raster tiles in a map view and fetches new tiles only after the view
 * has stopped changing for a short delay. Each Render call restarts a 250 ms dispatcher timer when
 * the extent changed or a fetch was still pending, records the extent and render size, and at once
 * redraws the loaded tiles at their new screen positions. When the timer fires, the tick handler
 * asks the tile provider for the images covering the recorded extent, reuses loaded tiles with the
 * same source, sorts them and asks the project to redraw. A weak property-change listener pushes
 * opacity changes to every loaded tile.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Views;

public sealed class BackgroundImageVisual : DrawingVisualComponentAsset
{
    private List<ImageHolderBase> _tiles;
    private readonly VisualAssetBackgroundImage _visualAsset;
    private readonly AssetCollectionSet _projectViewModel;
    private readonly TileAssetProvider _tileDataSource;
    private readonly WeakEventListener<PropertyChangedEventArgs> _propertyChangedListener;
    private List<RasterTileVisual> _tileRectangles;
    private DispatcherTimer _updateTilesTimer;
    private GeographicExtent _pendingExtent;
    private Size _pendingRenderSize;

    public BackgroundImageVisual(VisualAssetBackgroundImage visualAsset, AssetCollectionSet projectViewModel) : base(visualAsset)
    {
        _visualAsset = visualAsset;
        // The tile provider is chosen once: an MBTiles source when the model has one, otherwise a
        // database source keyed by the model's Id cast to int.
        if (visualAsset.BackgroundImage.Model.MBTiles != null)
            _tileDataSource = new SqliteTileProvider(new TileLoader(Application.Current.MainWindow,
                visualAsset.BackgroundImage.Model.MBTiles), visualAsset.BackgroundImage.Model.MBTiles);
        else
            _tileDataSource = new DatabaseTileSource(new ImageLoader(Application.Current.MainWindow,
                (int) _visualAsset.BackgroundImage.Model.Id), (int) _visualAsset.BackgroundImage.Model.Id);
        _projectViewModel = projectViewModel;
        // A weak listener lets the background image raise events without holding this visual
        // alive.
        _propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(
            delegate(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(IBackgroundImage.Opacity))
                {
                    foreach (var tile in Tiles)
                    {
                        // Set the opacity of the tiles to the base opacity
                        tile.Opacity = _visualAsset.BackgroundImage.Opacity;
                    }
                }
            });

        // An empty property name subscribes to every property change, so the delegate filters for
        // Opacity itself.
        PropertyChangedEventManager.AddListener(visualAsset.BackgroundImage, _propertyChangedListener,
            string.Empty);
    }

    private List<RasterTileVisual> Tiles
    {
        // Created on first access, so Tiles is never null before the first fetch.
        get { return _tileRectangles ?? (_tileRectangles = new List<RasterTileVisual>()); }
        set { _tileRectangles = value; }
    }

    // When the timer elapses, update the tiles
    private void _updateTilesTimer_Tick(object sender, EventArgs e)
    {
        // The timer acts as one-shot: stopping and clearing it tells the next Render call that no
        // fetch is pending.
        _updateTilesTimer?.Stop();

        _updateTilesTimer = null;
        _tiles = _tileDataSource.GetImages(_pendingExtent, _pendingRenderSize);
        var loadedTiles = new List<RasterTileVisual>();
        // For each tile we need, see if we already have it loaded
        foreach (var tile in _tiles)
        {
            // A needed tile counts as loaded when HasSameSource matches an existing visual's
            // RasterTile; reusing that visual keeps it from fading in again.
            var loadedTile = Tiles.FirstOrDefault(t => tile.HasSameSource(t.RasterTile));
            if (loadedTile != null)
            {
                // Tile was already loaded, and now required
                loadedTiles.Add(loadedTile);
            }
            else
            {
                // Tile wasn't already loaded - load it from the source, and animate its appearance
                var newTile = new RasterTileVisual(tile)
                {
                    AnimateOpacity = true,
                    Opacity = _visualAsset.BackgroundImage.Opacity
                };
                loadedTiles.Add(newTile);
            }
        }

        // Replace our list of loaded tiles, so unneeded tiles are discarded
        Tiles = loadedTiles;
        // The comparer sets draw order, because Render paints rectangles in list order and later
        // ones cover earlier ones.
        Tiles.Sort(new RasterTileComparer());

        // TilesReceived runs before the redraw request, and both run only when the provider
        // returned at least one tile.
        if ((_tiles != null) && (_tiles.Count > 0))
        {
            _tileDataSource.TilesReceived(_tiles);
            _projectViewModel.UpdateDrawingVisualFromAssets(this);
        }
    }

    /// <summary>
    /// Called on every view change; each call restarts the pending fetch and redraws the current
    /// tiles at once at their new screen positions.
    /// </summary>
    public override void Render(App.Commands.PanelControl visualAsset)
    {
        // Remember whether a fetch was pending before cancelling it, so a cancelled fetch is
        // restarted even when the extent is unchanged.
        bool fetchPending = _updateTilesTimer != null;
        if (_updateTilesTimer != null)
        {
            _updateTilesTimer.Stop();
            _updateTilesTimer = null;
        }

        // Without an extent there is nothing to fetch or draw, so any pending fetch stays
        // cancelled and the previous drawing is kept.
        if (visualAsset.CurrentExtent() == null)
            return;
        // If extent has changed, or a fetch for it was still pending, we need to draw its
        // background image
        if (fetchPending || (_pendingExtent == null) || (_pendingExtent.MinLatitude != visualAsset.CurrentExtent().MinLatitude) ||
            (_pendingExtent.MaxLatitude != visualAsset.CurrentExtent().MaxLatitude) ||
            (_pendingExtent.MinLongitude != visualAsset.CurrentExtent().MinLongitude) ||
            (_pendingExtent.MaxLongitude != visualAsset.CurrentExtent().MaxLongitude) ||
            (Tiles.Count == 0))
        {
            // Debounce: every call restarts the 250 ms wait, so a pan producing Render calls every
            // 100 ms fetches once, only after the calls pause for 250 ms.
            _updateTilesTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, _updateTilesTimer_Tick,
                Dispatcher);

            _updateTilesTimer.Start();
        }

        // Stored as a clone, so the next call compares against this extent and the tick handler
        // fetches for it.
        _pendingExtent = visualAsset.CurrentExtent().Clone();
        _pendingRenderSize = visualAsset.RenderSize;


        // Draw the background visual from rasters
        using (var dc = RenderOpen())
        {
            foreach (var tileRectangle in Tiles)
            {
                var tileExtent = tileRectangle.RasterTile.GetExtent();

                // The north-west corner (min longitude, max latitude) maps to the screen top-left,
                // since screen y grows downward.
                var constrainingBoxTopLeft =
                    visualAsset.GeoToScreen(tileExtent.MinLongitude,
                        tileExtent.MaxLatitude);
                var constrainingBoxBottomRight =
                    visualAsset.GeoToScreen(tileExtent.MaxLongitude,
                        tileExtent.MinLatitude);


                // GeoToScreen returns nullable points, and a tile is skipped when either corner
                // cannot be projected.
                if ((constrainingBoxTopLeft != null) && (constrainingBoxBottomRight != null))
                {
                    // Only the bottom-right corner is rounded up, e.g. (255.3, 127.6) becomes
                    // (256, 128), so each rectangle reaches at least to the next tile's edge.
                    dc.DrawRectangle(tileRectangle.GetBrush(), null, new Rect(constrainingBoxTopLeft.Value,
                        new Point(Math.Ceiling(constrainingBoxBottomRight.Value.X),
                            Math.Ceiling(constrainingBoxBottomRight.Value.Y))));
                }
            }
        }
    }
}

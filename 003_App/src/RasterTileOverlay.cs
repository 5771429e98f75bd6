/*
 * Holds the raster map tiles for one selectable item and draws them on each render. For an
 * online-fetchable source, every render fetches tiles from the provider at once. Otherwise each
 * render stops the pending DispatcherTimer and may start a new 100 ms background timer.
 * OnExtentChanged then fetches tiles for the saved extent and size. It reuses visuals whose source
 * matches, fades in new ones, notifies the provider and raises the item's VisualAssetChanged. The
 * tile list is shared by the timer callback and the render path, which both run on the main
 * window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Views;

public sealed class RasterTileOverlay
{
    private List<ImageHolderBase> visualAssetContent;
    private System.Windows.Threading.DispatcherTimer timer;
    private LorroZo.Core.Geo.Geometry.GeographicExtent lastExtent;
    private readonly TileAssetProvider vacProvider;
    private readonly SelectableItem thisAsset;
    private readonly bool isOnlineFetchable;
    private double opacity;
    private Size previousSize;
    private List<RasterTileVisual> tileVisualAssetContent;

    public RasterTileOverlay(ImageExtentReader parent, SelectableItem asset, double opacity, bool onlineFetchable)
    {
        // The tile loader gets no owner window when the source is online-fetchable, and the main
        // window otherwise.
        vacProvider = new SqliteTileProvider(new TileLoader(onlineFetchable ? null : System.Windows.Application.Current.MainWindow, parent), parent);
        thisAsset = asset;
        this.opacity = opacity;
        isOnlineFetchable = onlineFetchable;
    }

    public double Opacity
    {
        get => opacity;
        set
        {
            opacity = value;
            // Setting opacity also updates every existing non-null tile visual. New visuals copy
            // the value when they are created.
            foreach(var conent in GetTiles().Where(a => a != null))
            {
                conent.Opacity = value;
            }
        }
    }

    public List<RasterTileVisual> GetTiles()
    {
        // The list is created on first use, so GetTiles never returns null.
        return tileVisualAssetContent ?? (tileVisualAssetContent = new List<RasterTileVisual>());
    }

    public void SetTiles(List<RasterTileVisual> rasterTileContent)
    {
        tileVisualAssetContent = rasterTileContent;
    }

    private void OnExtentChanged(object sender, EventArgs e)
    {
        timer?.Stop();
        timer = null;
        // The fetch uses the extent and size saved by the last OnRender, not live values.
        visualAssetContent = vacProvider.GetImages(lastExtent, previousSize);
        var rasterTileVisualAssetContents = new List<RasterTileVisual>();
        foreach (var content in visualAssetContent)
        {
            // A tile whose source matches an existing visual keeps that visual. Only tiles without
            // a match get a new visual with the opacity animation on.
            var existing = GetTiles().FirstOrDefault(n => content.HasSameSource(n.RasterTile));
            if (existing != null)
            {
                rasterTileVisualAssetContents.Add(existing);
            }
            else
            {
                var current =  new RasterTileVisual(content)
                {
                    AnimateOpacity = true,
                    Opacity = Opacity
                };
                rasterTileVisualAssetContents.Add(current);

            }
        }
        SetTiles(rasterTileVisualAssetContents);
        // The comparer sets the draw order, and later tiles paint over earlier ones.
        GetTiles().Sort(new RasterTileComparer());
        if ((visualAssetContent != null) && (visualAssetContent.Count > 0))
        {
            // The provider and the item are notified only when at least one tile was returned.
            vacProvider.TilesReceived(visualAssetContent);
            thisAsset?.VisualAssetChanged?.Invoke(thisAsset);
        }
    }

    private void UpdateVisualAssetContent(App.Commands.PanelControl bounds)
    {
        var visualAssetContent = vacProvider.GetImages(bounds.CurrentExtent(), bounds.RenderSize);
        // On this path every render builds fresh visuals, with no animation and no reuse.
        SetTiles(visualAssetContent.Select(c => new RasterTileVisual(c) { AnimateOpacity = false, Opacity = Opacity }).ToList());
        GetTiles().Sort(new RasterTileComparer());
        if (visualAssetContent?.Count > 0)
        {
            vacProvider.TilesReceived(visualAssetContent);
        }
    }

    public void OnRender(App.Commands.PanelControl bounds, DrawingContext dc)
    {
        if (isOnlineFetchable)
        {
            UpdateVisualAssetContent(bounds);
        }
        else
        {
            bool refreshPending = timer != null;
            timer?.Stop();
            timer = null;
            // The timer is restarted on every render. A refresh is scheduled only when the extent
            // changed, no tiles are loaded, or the refresh stopped here was still pending.
            if (refreshPending || (lastExtent == null) || !lastExtent.Equals(bounds.CurrentExtent()) || (GetTiles().Count == 0))
            {
                // OnExtentChanged stops and clears this timer first, so each timer fires at most
                // once. A render within 100 ms cancels it and schedules again.
                timer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(100),
                    System.Windows.Threading.DispatcherPriority.Background,
                    OnExtentChanged,
                    System.Windows.Application.Current.MainWindow.Dispatcher);
                timer.Start();
            }
            // The extent is stored as a clone and compared on the next render; with none shown
            // there is nothing to clone.
            lastExtent = bounds.CurrentExtent()?.Clone();
            previousSize = bounds.RenderSize;
        }

        // Without a current extent, no tile is drawn.
        if (bounds.CurrentExtent() == null)
            return;

        foreach (var content in GetTiles())
        {
            // Each tile's top-left corner comes from its minimum longitude and maximum latitude.
            // Its bottom-right corner comes from its maximum longitude and minimum latitude.
            var start = bounds.GeoToScreen(content.RasterTile.GetExtent().MinLongitude, content.RasterTile.GetExtent().MaxLatitude);
            var end = bounds.GeoToScreen(content.RasterTile.GetExtent().MaxLongitude, content.RasterTile.GetExtent().MinLatitude);
            if (start != null && end != null)
            {
                // The far corner is rounded up to whole pixels. For example, an end point of
                // (99.2, 40.6) becomes (100, 41).
                dc.DrawRectangle(content.ImageBrushToDraw(), null,
                    new Rect(start.Value,
                        new Point(Math.Ceiling(end.Value.X),
                            Math.Ceiling(end.Value.Y))));
            }
        }
    }
}

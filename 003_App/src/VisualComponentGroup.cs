using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// Draws the online background map: the tiles of the map's tile source that cover the view, from
/// the coarsest level to the one that fits it. A changed view asks the source for its tiles again;
/// a tile already shown keeps its drawing, and a new one shows once its image arrives.
/// </summary>
public sealed class VisualComponentGroup : IVisualComponent
{
    private readonly MapViewModel _map;
    private List<RasterTileVisual> _tiles = new List<RasterTileVisual>();
    private GeographicExtent _requested;
    private App.Commands.PanelControl _surface;
    private int _request;

    public VisualComponentGroup(MapViewModel map)
    {
        _map = map;
    }

    /// <summary>
    /// Forgets the tiles, after the source changed, and draws again.
    /// </summary>
    public void Refresh()
    {
        _tiles = new List<RasterTileVisual>();
        _requested = null;
        if (_surface != null)
            Render(_surface);
    }

    public override void Render(App.Commands.PanelControl surface)
    {
        _surface = surface;
        GeographicExtent view = surface.CurrentExtent();
        if (view != null && !SameExtent(view, _requested))
        {
            _requested = view.Clone();
            LoadTiles(_requested, surface.RenderSize.Width);
        }
        using (DrawingContext dc = RenderOpen())
        {
            if (view == null)
                return;
            foreach (var tile in _tiles)
            {
                var extent = tile.RasterTile.GetExtent();
                Point? start = surface.GeoToScreen(extent.MinLongitude, extent.MaxLatitude);
                Point? end = surface.GeoToScreen(extent.MaxLongitude, extent.MinLatitude);
                if (start.HasValue && end.HasValue)
                    dc.DrawRectangle(tile.ImageBrushToDraw(), null, new Rect(start.Value, new Point(Math.Ceiling(end.Value.X), Math.Ceiling(end.Value.Y))));
            }
        }
    }

    /// <summary>
    /// The answer comes back on the drawing's own thread.
    /// </summary>
    private async void LoadTiles(GeographicExtent extent, double widthPixels)
    {
        int request = ++_request;
        var dispatcher = Dispatcher;
        List<MapTile2> tiles = await _map.MapTileServer.LoadTilesAsync(extent, widthPixels).ConfigureAwait(false);
        dispatcher.BeginInvoke(new Action(() => ShowTiles(request, tiles)));
    }

    /// <summary>
    /// Only the answer to the last request is taken; its new tiles are handed on for their images.
    /// </summary>
    private void ShowTiles(int request, List<MapTile2> tiles)
    {
        if (request != _request)
            return;
        var shown = new List<RasterTileVisual>();
        var fetch = new List<MapTile2>();
        foreach (var tile in tiles)
        {
            var existing = _tiles.FirstOrDefault(t => tile.HasSameSource(t.RasterTile));
            if (existing == null)
            {
                existing = new RasterTileVisual(tile) { AnimateOpacity = true };
                fetch.Add(tile);
            }
            shown.Add(existing);
        }
        shown.Sort(new RasterTileComparer());
        _tiles = shown;
        _map.MapTileServer.SetTiles(fetch);
        if (_surface != null)
            Render(_surface);
    }

    private static bool SameExtent(GeographicExtent a, GeographicExtent b)
    {
        return b != null && a.MinLongitude == b.MinLongitude && a.MaxLongitude == b.MaxLongitude && a.MinLatitude == b.MinLatitude && a.MaxLatitude == b.MaxLatitude;
    }
}

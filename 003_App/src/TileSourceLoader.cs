/*
 * Loads map tiles for a geographic area from a lazily created tile source and passes tile lists to
 * a source cache, which is cleared whenever the source or the tile set changes. LoadTilesAsync
 * picks the level that matches the requested pixel width, adds every coarser level, and orders the
 * result coarsest first.
 */
using BruTile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroZo.Core.Geo.Geometry;
using LorroZo.MapTiles;

public sealed class TileSourceLoader
{
    private string m_Name;
    private BruTileMapTileSource m_TileSource;
    private readonly MapSourceNotifier SourceCache;
    public TileSourceLoader(BruTileMapTileSource tileSource)
    {
        this.m_TileSource = tileSource;
        this.SourceCache = new MapSourceNotifier(System.Windows.Application.Current.MainWindow);
    }
    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }
    public void ChangeTileSource(BruTileMapTileSource tileSource)
    {
        this.m_TileSource = tileSource;
        // The cached tiles belong to the previous source, so they are dropped here.
        this.SourceCache.ClearCachedTiles();
    }
    public void SetTiles(List<MapTile2> tiles)
    {
       this.SourceCache.ClearCachedTiles();
        this.SourceCache.AddToSourceCache(tiles);
    }
    public void ApplyTiles(List<MapTile2> tiles)
    {
    }

    public async Task<List<MapTile2>> LoadTilesAsync(GeographicExtent extent, double widthPixels)
    {
        try
        {
            ITileSource _sources = await m_TileSource.GetLazyTileSource().Value.ConfigureAwait(false);
            if (_sources == null)
            {
                return new List<MapTile2>();
            }
            BruTile.Extent bounds = TileExtentHelper.ToTileExtent(extent, _sources.Schema);
            // The chosen level is the one whose resolution is closest to the extent width divided
            // by its width in pixels.
            string resolution = BruTile.Utilities.GetNearestLevel(_sources.Schema.Resolutions, bounds.Width / widthPixels);
            List<MapTile2> _tiles = _sources.Schema.GetTileInfos(bounds, resolution).Select(i => new MapTile2(i, _sources, m_TileSource.GetCacheId())).ToList();
            // Levels are sorted finest first, so once the chosen level has passed, every later
            // level is coarser. For example, with levels at 1, 2, 4 and 8 units per pixel and 2
            // chosen, tiles come for 2, then 4 and 8, and the reverse below lists them as 8, 4, 2.
            IEnumerable<KeyValuePair<string, Resolution>> _res = _sources.Schema.Resolutions.OrderBy(x => x.Value.UnitsPerPixel);

            bool _startloading = false;
            foreach (var _kvp in _res)
            {
                if (_startloading)
                {
                    IEnumerable<TileInfo> _tilesPerResolution = _sources.Schema.GetTileInfos(bounds, _kvp.Key);
                    _tiles.AddRange(_tilesPerResolution.Select(i => new MapTile2(i, _sources, m_TileSource.GetCacheId())));
                }
                if (_kvp.Key == resolution)
                {
                    _startloading = true;
                }
            }
            _tiles.Reverse();
            return _tiles;

        }catch(Exception)
        {

        }
        // Any failure while loading, including one from the tile source, ends here with an empty
        // list.
        return new List<MapTile2>();
    }
}

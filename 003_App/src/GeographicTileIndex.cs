/*
 * Builds a sparse grid of zoom-15 map tiles over the combined extent of the given items and
 * answers rectangle queries against it. The constructor runs Initialize, which computes the
 * combined extent, generates one overlay for each tile index in its range through
 * TileGeometryBuilder, and keeps only overlays whose geometry is non-null. QueryTiles clips a
 * requested extent to the stored one, walks the same zoom-15 index range and returns the tiles it
 * finds. When the items give no extent, nothing is stored and every query returns an empty list.
 */
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;
using System.Linq;

public sealed class GeographicTileIndex<T0> where T0 : class, LorroZo.Core.Geo.Geometry.IGeographicExtentProvider
{
  /// <summary>
  /// Keyed by column, then by row. Overlays whose geometry was null are never stored, so lookups
  /// for those indices miss.
  /// </summary>
  readonly Dictionary<int, Dictionary<int, GeometryOverlay>> _tilesByXAndY;
  GeographicExtent extent;
  public GeographicTileIndex(
    IEnumerable<T0> points
  )
  {
    _tilesByXAndY = new Dictionary<int, Dictionary<int, GeometryOverlay>>();
    Initialize(points);
  }

  /// <summary>
  /// Outer key is TileX and inner key is TileY. If a key pair repeats, the first tile added is
  /// kept.
  /// </summary>
  void Add(GeometryOverlay tile)
  {
    if (!_tilesByXAndY.ContainsKey(tile.TileX))
    {
      _tilesByXAndY[tile.TileX] = new Dictionary<int, GeometryOverlay>();
    }
    if (!_tilesByXAndY[tile.TileX].ContainsKey(tile.TileY))
    {
      _tilesByXAndY[tile.TileX][tile.TileY] = tile;
    }
  }

  GeometryOverlay GetTileAt(
    int zoomLevel,
    int tileX,
    int tileY
  )
  {
    return _tilesByXAndY.ContainsKey(tileX) && _tilesByXAndY[tileX].ContainsKey(tileY)
      ? _tilesByXAndY[tileX][tileY]
      : null;
  }

  void Initialize(
    IEnumerable<T0> points
  )
  {
    // The items are materialized once because they go both to the extent calculation and to every
    // per-tile Generate call.
    var array = points as IList<T0> ?? points.ToList();

    var compositeExtent = new CompositeGeographicExtent(array);
    extent = compositeExtent.Extent;

    if (extent is null)
    {
      return;
    }

    // QueryTiles uses the same level, so its indices match the keys stored here.
    var zoomLevel = 15;

    // The north-west corner gives the first column and row and the south-east corner the last. For
    // example, columns 100..102 and rows 50..51 generate six overlays, row by row.
    MapTile4.ToTileIndex(extent.MinLongitude, extent.MaxLatitude, zoomLevel, out var x1, out var y1);
    MapTile4.ToTileIndex(extent.MaxLongitude, extent.MinLatitude, zoomLevel, out var x2, out var y2);

    var tiles = new List<GeometryOverlay>();
    for (var y = y1; y <= y2; y++)
    {
      for (var x = x1; x <= x2; x++)
      {
        tiles.Add(TileGeometryBuilder.Generate(zoomLevel, x, y, array));
      }
    }
    foreach (var tile in tiles.Where(a => a.GetGeometry() != null))
    {
      Add(tile);
    }
  }

  public List<GeometryOverlay> QueryTiles(
    GeographicExtent extent,
    double resolution
  )
  {
    if (this.extent is null)
    {
      return new List<GeometryOverlay>();
    }
    // Clipping to the indexed extent keeps the loops below from walking tile indices that were
    // never built.
    extent = this.extent.Intersection(extent);

    int y;
    int x;

    int zoomLevel = 15;

    MapTile4.ToTileIndex(extent.MinLongitude, extent.MaxLatitude, zoomLevel, out var x1, out var y1);
    MapTile4.ToTileIndex(extent.MaxLongitude, extent.MinLatitude, zoomLevel, out var x2, out var y2);

    var result = new List<GeometryOverlay>();
    for (y = y1; y <= y2; y++)
    {
      for (x = x1; x <= x2; x++)
      {
        var item = GetTileAt(zoomLevel, x, y);
        if (item != null)
        {
          result.Add(item);
        }
      }
    }
    return result;
  }
}

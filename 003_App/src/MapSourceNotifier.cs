using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

/// <summary>
/// Looks after the tiles kept for the online map sources: it fetches the images of the tiles
/// handed to it one after another off the calling thread, reading a tile from the tile cache
/// folder when it is there and keeping it there when it is fetched, and gives each image to its
/// tile on the element's thread.
/// </summary>
public sealed class MapSourceNotifier
{
    private readonly ConcurrentQueue<MapTile2> _pending = new ConcurrentQueue<MapTile2>();
    private readonly FrameworkElement _element;
    private int _workers;

    public MapSourceNotifier(FrameworkElement element)
    {
        _element = element;
    }

    /// <summary>
    /// Drops the tiles still waiting for their image.
    /// </summary>
    public void ClearCachedTiles()
    {
        MapTile2 tile;
        while (_pending.TryDequeue(out tile))
        {
        }
    }

    /// <summary>
    /// Queues the tiles that have no image yet.
    /// </summary>
    public void AddToSourceCache(List<MapTile2> tiles)
    {
        foreach (var tile in tiles.Where(t => t.ImageSource == null))
            _pending.Enqueue(tile);
        if (Interlocked.CompareExchange(ref _workers, 1, 0) == 0)
            ThreadPool.QueueUserWorkItem(LoadPending);
    }

    private void LoadPending(object state)
    {
        MapTile2 tile;
        while (_pending.TryDequeue(out tile))
        {
            try
            {
                byte[] data = ReadTile(tile);
                if (data == null)
                    continue;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                image.Freeze();
                _element?.Dispatcher.BeginInvoke(new Action(() => tile.SetImageSource(image)));
            }
            catch (Exception)
            {
                // A tile that can't be had stays without an image.
            }
        }
        Interlocked.Exchange(ref _workers, 0);
        if (!_pending.IsEmpty && Interlocked.CompareExchange(ref _workers, 1, 0) == 0)
            ThreadPool.QueueUserWorkItem(LoadPending);
    }

    /// <summary>
    /// From the cache folder of the tile's source when it is kept there, else from the source,
    /// kept then in the folder; no folder is used while the cache path is unset.
    /// </summary>
    private static byte[] ReadTile(MapTile2 tile)
    {
        string file = CacheFile(tile);
        if (file != null && File.Exists(file))
            return File.ReadAllBytes(file);
        byte[] data = tile.TileSource.GetTile(tile.Info);
        if (file != null && data != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
        }
        return data;
    }

    private static string CacheFile(MapTile2 tile)
    {
        string cacheDirectory = CacheDirectoryHelper.GetCacheDirectory();
        if (cacheDirectory == string.Empty || string.IsNullOrEmpty(tile.CacheId))
            return null;
        return Path.Combine(cacheDirectory, tile.CacheId, tile.ZoomLevel.ToString(), tile.TileX.ToString(), tile.TileY + ".tile");
    }

    /// <summary>
    /// Deletes the tiles kept for the source with this cache id, so that a changed source shows
    /// none of its old tiles.
    /// </summary>
    public static void RemoveMapTileFolder(string cacheId)
    {
        string cacheDirectory = CacheDirectoryHelper.GetCacheDirectory();
        if (cacheDirectory == string.Empty || string.IsNullOrEmpty(cacheId))
            return;
        string folder = Path.Combine(cacheDirectory, cacheId);
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }
}

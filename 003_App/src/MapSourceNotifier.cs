using System.IO;

/// <summary>
/// Looks after the tiles kept for the online map sources.
/// </summary>
public sealed partial class MapSourceNotifier
{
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

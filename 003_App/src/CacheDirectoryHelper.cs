/*
 * Reads the stored tile cache path and returns it only when it is non-empty and names an existing
 * directory; otherwise it returns an empty string.
 */
using System.IO;

public static class CacheDirectoryHelper
{
    public static string GetCacheDirectory()
    {
        if (AppState.GetTileCachePath() != string.Empty && Directory.Exists(AppState.GetTileCachePath()))
        {
            return AppState.GetTileCachePath();
        }
        return string.Empty;
    }

    public static void ClearCacheDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            AppState.SetTileCachePath(path);
        }
    }
}

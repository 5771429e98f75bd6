using System;
using System.IO;

public partial class ContourLayerViewModel
{
    /// <summary>
    /// The cache folder for depth grids under the user's local application data, and the file in
    /// it that holds the grid with this cache id.
    /// </summary>
    public static void get_oldcachepath(string cache_id, out string dircachepath, out string cachepath)
    {
        dircachepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorroZo", "GridCache");
        cachepath = Path.Combine(dircachepath, cache_id);
    }
}

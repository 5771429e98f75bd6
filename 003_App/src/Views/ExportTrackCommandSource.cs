using System.Diagnostics;

namespace LorroZo.ViewModels.Mosaic
{
    public static class ExportTrackCommandSource
    {
        /// <summary>
        /// Opens the file in the program the system gives its type, such as a map viewer for KML.
        /// </summary>
        public static void OpenExportedFile(string filename)
        {
            Process.Start(filename);
        }
    }
}

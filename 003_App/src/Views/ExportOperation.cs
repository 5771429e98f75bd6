using System.IO;
using Microsoft.Win32;

namespace Views
{
    /// <summary>
    /// The base of the export formats: a description for the format list, and one export that asks
    /// where to write and reports whether anything was written.
    /// </summary>
    public abstract class ExportOperation : ViewModelBase2
    {
        public abstract string FormatDescription { get; }

        /// <summary>
        /// False when the export was cancelled or failed.
        /// </summary>
        public abstract bool TryExport();

        /// <summary>
        /// Asks for a file to write. The default name may carry a folder, where the dialog then
        /// starts; it may also be a folder alone, ending in a separator. False when cancelled.
        /// </summary>
        public static bool TryGetSavePath(string title, string filter, out string path, string defaultName)
        {
            SaveFileDialog dialog = new SaveFileDialog { Title = title, Filter = filter, FileName = Path.GetFileName(defaultName) };
            string folder = Path.GetDirectoryName(defaultName);
            if (!string.IsNullOrEmpty(folder))
            {
                dialog.InitialDirectory = folder;
            }
            bool chosen = dialog.ShowDialog() == true;
            path = chosen ? dialog.FileName : null;
            return chosen;
        }

        /// <summary>
        /// Asks for the folder that several files go into, with its trailing separator (callers
        /// append file names to it). False when cancelled.
        /// </summary>
        public static bool ShowSaveDialog(string description, out string folder)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { Description = description })
            {
                bool chosen = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                folder = chosen ? dialog.SelectedPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar : null;
                return chosen;
            }
        }
    }
}

// Stands in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog: the folder picker, handed on to the
// Windows Forms folder browser.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public bool ShowNewFolderButton { get; set; } = true;

        public string SelectedPath { get; set; }

        /// <summary>
        /// True when a folder was chosen, which SelectedPath then holds.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath ?? string.Empty })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}

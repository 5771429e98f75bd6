// Stand-in for DevComponents.WpfDock.DockWindowGroup: a plain TabControl whose items are dock windows.
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfDock
{
    public class DockWindowGroup : TabControl
    {
        /// <summary>
        /// Shows the group while it holds a window and collapses it once it is empty.
        /// </summary>
        public void UpdateVisibility()
        {
            Visibility = Items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}

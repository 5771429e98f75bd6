// Stands in for GongSolutions.Wpf.DragDrop's ItemsControl helpers: the selection setter the App calls.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Selects the item in a selector (a tab control, a list); other items controls have no
        /// selection to set.
        /// </summary>
        public static void SetSelectedItem(this ItemsControl itemsControl, object item)
        {
            if (itemsControl is Selector selector)
            {
                selector.SelectedItem = item;
            }
        }
    }
}

/*
 * User control whose view model rebuilds the items context menu each time it opens.
 */
using System.Windows;
using System.Windows.Controls;
namespace Views 
{
    public sealed partial class ListContextView : UserControl
    {
        public ListContextView() {
            InitializeComponent();
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            // Any DataContext that is not a MapLayerViewModelBase, including null, skips the
            // rebuild.
            if (this.DataContext as MapLayerViewModelBase != null) ((MapLayerViewModelBase)this.DataContext).BuildItemsContextMenu();
        }
    }
}

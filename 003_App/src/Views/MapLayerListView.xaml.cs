using System.Windows;
using System.Windows.Controls;
namespace Views
{
    public sealed partial class MapLayerListView : UserControl
    {
        public MapLayerListView() {
            InitializeComponent();
        }

        /// <summary>
        /// The menu is built only when the DataContext is a MapLayerViewModelBase with a display
        /// manager; otherwise nothing is built and the menu opens unchanged.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            if (this.DataContext as MapLayerViewModelBase != null && ((MapLayerViewModelBase)this.DataContext).MapLayerViewModelDisplayManager != null) ((MapLayerViewModelBase)this.DataContext).MapLayerViewModelDisplayManager.InitializeContextMenus();
        }
    }
}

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
        /// The DataContext is the project's layer list (MapLayerListController, as the Layers panel
        /// hands it); its menus are built again as one opens, so they follow the selection and the
        /// workspace's projects.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            (this.DataContext as MapLayerListController)?.InitializeContextMenus();
        }
    }
}

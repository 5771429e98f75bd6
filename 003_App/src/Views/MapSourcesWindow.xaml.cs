using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for MapSourcesWindow.xaml: the online map sources of a MapSourcesViewModel.
    /// </summary>
    public sealed partial class MapSourcesWindow : Window
    {
        public MapSourcesWindow()
        {
            InitializeComponent();
        }
    }
}

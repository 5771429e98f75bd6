using System.Windows;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for PaletteSelectorWindow.xaml: picks the SelectedPalette of a
    /// PaletteSelector from the known palettes.
    /// </summary>
    public sealed partial class PaletteSelectorWindow : Window
    {
        public PaletteSelectorWindow()
        {
            InitializeComponent();
            palettes.ItemsSource = PaletteFactory.DepthPalettes;
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for PaletteEditorWindow.xaml: the user palettes of a PaletteManager: new, delete, import and export.
    /// </summary>
    public sealed partial class PaletteEditorWindow : Window
    {
        public PaletteEditorWindow()
        {
            InitializeComponent();
        }
    }
}

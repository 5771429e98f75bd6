using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for MapSourceEditDialog.xaml: adds or edits an online map source with its MapSourceEditorBase (a tile URL, or a WMTS server's layer).
    /// </summary>
    public sealed partial class MapSourceEditDialog : Window
    {
        public MapSourceEditDialog()
        {
            InitializeComponent();
            NameInputDialog.CloseOnDialogResult(this);
        }
    }
}

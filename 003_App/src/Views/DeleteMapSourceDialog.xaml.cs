using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for DeleteMapSourceDialog.xaml: asks before a map source is deleted.
    /// </summary>
    public sealed partial class DeleteMapSourceDialog : Window
    {
        public DeleteMapSourceDialog()
        {
            InitializeComponent();
            NameInputDialog.CloseOnDialogResult(this);
        }
    }
}

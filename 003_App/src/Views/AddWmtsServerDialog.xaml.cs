using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for AddWmtsServerDialog.xaml: a WMTS server's name and capabilities URL, on a WmtsSourceLoader; Connect reads the server's layers, and OK is offered once they were read.
    /// </summary>
    public sealed partial class AddWmtsServerDialog : Window
    {
        public AddWmtsServerDialog()
        {
            InitializeComponent();
            NameInputDialog.CloseOnDialogResult(this);
        }
    }
}
